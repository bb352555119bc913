/*
 * Builds the import page's whole layout in code, bound to the page's BindingContext.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartAccount.Behavior;
using SmartAccount.CustomControls;
using SmartAccount.Models;

namespace SmartAccount
{
    public partial class DisplayExcelPage : ContentPage
    {
        /// <summary>
        /// Pickers stay visible but shifted far off-screen; save disables when DocNumber converts
        /// to True.
        /// </summary>
        private void InitializeComponent()
        {
            mypage = this;

            Title = SmartAccount.Models.lang.Import;
            this.Resources.Add("IsItemNull", new IsItemNull());

            var ToolbarItem0 = new ToolbarItem
            {
                Text = SmartAccount.Models.lang.Help,
                Order = ToolbarItemOrder.Primary,
                Priority = 0,
                Name = "MenuItem2",
            };
            ToolbarItem0.Clicked += Question_Clicked;
            ToolbarItems.Add(ToolbarItem0);

            var mainLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 5
            };

            var searchGrid = new Grid()
            {
                Margin = new Thickness(0),
                RowDefinitions =
                                {
                                    new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) },
                                },
                ColumnDefinitions =
                                {
                                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }
                                },
            };
            searchGrid.SetBinding(VisualElement.FlowDirectionProperty, new Binding("BindingContext.ExcelDirection", source: this));

            var searchBar = new SearchBar
            {
                Placeholder = SmartAccount.Models.lang.DocNumber,
                Keyboard = Keyboard.Numeric,
                HeightRequest = 40,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(SearchBar)),
                PlaceholderColor = Color.Gray,
                BackgroundColor = Color.FromHex("#eeeeee"),
                HorizontalTextAlignment = TextAlignment.Center
            };
            searchBar.SetBinding(SearchBar.TextProperty, "SearchDoc");
            searchGrid.Children.Add(searchBar, 0, 0);

            var searchButton = new MyButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(5, 0, 5, 0),
                Text = SmartAccount.Models.lang.Search,
                Style = (Style)Application.Current.Resources["ButtonStyle"]
            };
            searchButton.SetBinding(Button.CommandProperty, "SearchCommand");
            searchGrid.Children.Add(searchButton, 1, 0);

            PickUser = new Picker
            {
                IsVisible = true,
                TranslationY = -40000,
                BackgroundColor = Color.Red,
                TitleColor = Color.Red,
                Title = SmartAccount.Models.lang.Choose,
                ItemDisplayBinding = new Binding("Name")
            };
            PickUser.Unfocused += UnFocused;
            PickUser.SetBinding(Picker.SelectedItemProperty, "PickedUser");
            PickUser.SetBinding(Picker.ItemsSourceProperty, "PhoneHasMultiUsers");
            searchGrid.Children.Add(PickUser, 0, 0);

            var frame2 = new Frame()
            {
                Margin = new Thickness(10, 0, 10, 0),
                Padding = new Thickness(10, 10, 10, 10),
                BackgroundColor = Color.FromHex("#f5f5f5"),

                BorderColor = Color.White,
                OutlineColor = Color.FromHex("#0076CA"),
                CornerRadius = 10,
                Content = searchGrid
            };
            mainLayout.Children.Add(frame2);

            var Gridheader = new Grid()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 10, 10, 0),
                RowDefinitions =
                                {
                                    new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) },
                                    new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) }
                                },
                ColumnDefinitions =
                                {
                                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                                },
            };
            Gridheader.SetBinding(VisualElement.FlowDirectionProperty, new Binding("BindingContext.ExcelDirection", source: this));

            pickOfCUR = new Picker
            {
                Title = SmartAccount.Models.lang._chCur,
                HorizontalOptions = LayoutOptions.Start,
                IsVisible = true,
                TranslationY = -40000,
                ItemDisplayBinding = new Binding("CurName"),
                BackgroundColor = Color.White
            };
            pickOfCUR.SelectedIndexChanged += pickOfCUR_SelectedIndexChanged;
            Gridheader.Children.Add(pickOfCUR, 0, 1);

            pickOfTrType = new Picker
            {
                IsVisible = true,
                TranslationY = -40000,
                Title = SmartAccount.Models.lang._trType,
                ItemDisplayBinding = new Binding("Tran_Type"),
                BackgroundColor = Color.FromHex("#BE4B48")
            };
            pickOfTrType.SelectedIndexChanged += pickOfTrType_SelectedIndexChanged;
            pickOfTrType.SetBinding(Picker.SelectedItemProperty, "Id");
            Gridheader.Children.Add(pickOfTrType, 1, 1);

            BtnPkrCUR = new MyButton
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                Padding = new Thickness(2),
                BorderRadius = 10,
                BackgroundColor = Color.FromHex("#BE4B48"),
                TextColor = Color.White
            };
            BtnPkrCUR.Clicked += BtnPkrCUR_Clicked;
            Gridheader.Children.Add(BtnPkrCUR, 0, 1);

            GetTRtype = new MyButton
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                BorderRadius = 10,
                Padding = new Thickness(2),
                TextColor = Color.White,
                Text = SmartAccount.Models.lang._trType,
                BackgroundColor = Color.FromHex("#BE4B48")
            };
            GetTRtype.Clicked += GetTRtype_Clicked;
            Gridheader.Children.Add(GetTRtype, 1, 1);

            ErrorItems = new Picker
            {
                IsVisible = true,
                TranslationY = -40000,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Picker)),
                Title = SmartAccount.Models.lang.ErrorList,
                TitleColor = Color.Red,
                ItemDisplayBinding = new Binding("Error")
            };
            Gridheader.Children.Add(ErrorItems, 0, 0);

            NotFoundItems = new Picker
            {
                IsVisible = true,
                TranslationY = -40000,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Picker)),
                Title = SmartAccount.Models.lang.NoAccount,
                TitleColor = Color.Red,
                ItemDisplayBinding = new Binding("Phone")
            };
            Gridheader.Children.Add(NotFoundItems, 1, 0);

            mainLayout.Children.Add(Gridheader);
            var frame = new Frame
            {
                Padding = 5,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 10,
                BorderColor = Color.Black

            };
            var tapGestureRecognizerError = new TapGestureRecognizer();
            tapGestureRecognizerError.Tapped += Error_Tapped;
            frame.GestureRecognizers.Add(tapGestureRecognizerError);
            var errorCountSpan = new Span { TextColor = Color.Red };
            errorCountSpan.SetBinding(Span.TextProperty, new Binding { Mode = BindingMode.OneWay, Path = "ErrorCount" });
            var LblError = new Label()
            {
                FontSize = double.Parse("15"),
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                FormattedText = new FormattedString
                {
                    Spans =
                        {
                            new Span { Text = SmartAccount.Models.lang.ErrorList },
                            new Span { Text = "(" },
                            errorCountSpan,
                            new Span { Text = ")" }
                        },
                },
            };
            frame.Content = LblError;
            var frame2Nodata = new Frame
            {
                Padding = 5,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 10,
                BorderColor = Color.Black
            };
            var tapGestureRecognizerNodata = new TapGestureRecognizer();
            tapGestureRecognizerNodata.Tapped += Nodata_Tapped;
            frame2Nodata.GestureRecognizers.Add(tapGestureRecognizerNodata);
            var nodataCountSpan = new Span { TextColor = Color.Red };
            nodataCountSpan.SetBinding(Span.TextProperty, new Binding { Mode = BindingMode.OneWay, Path = "NodataCount" });
            var LblNoData = new Label()
            {
                FontSize = double.Parse("15"),
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                FormattedText = new FormattedString
                {
                    Spans =
                        {
                            new Span { Text = SmartAccount.Models.lang.NoAccount },
                            new Span { Text = "(" },
                            nodataCountSpan,
                            new Span { Text = ")" }
                        },
                }
            };
            frame2Nodata.Content = LblNoData;

            Gridheader.Children.Add(frame, 0, 0);
            Gridheader.Children.Add(frame2Nodata, 1, 0);

            var docNumberEntry = new Entry
            {
                Placeholder = SmartAccount.Models.lang.DocNumber,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Keyboard = Keyboard.Numeric
            };
            docNumberEntry.SetBinding(Entry.TextProperty, "DocNumber");
            mainLayout.Children.Add(docNumberEntry);

            var headerGrid = new Grid
            {
                ColumnSpacing = 2,
                BackgroundColor = Color.FromHex("#EAEAEA"),
                RowDefinitions =
                                {
                                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                                },
                ColumnDefinitions =
                                {
                                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                                },
            };
            headerGrid.Children.Add(new Label
            {
                Text = SmartAccount.Models.lang.Date,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.StartAndExpand
            }, 0, 0);
            headerGrid.Children.Add(new Label
            {
                Text = SmartAccount.Models.lang._Phone,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center
            }, 1, 0);
            headerGrid.Children.Add(new Label
            {
                Text = SmartAccount.Models.lang.Debit,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center
            }, 2, 0);
            headerGrid.Children.Add(new Label
            {
                Text = SmartAccount.Models.lang.Credit,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center
            }, 3, 0);
            headerGrid.Children.Add(new Label
            {
                Text = SmartAccount.Models.lang.Details,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.EndAndExpand
            }, 4, 0);

            var headerFrame = new Frame
            {
                BorderColor = Color.FromHex("#BE4B48"),
                CornerRadius = 2,
                Margin = new Thickness(10, 0, 10, 0),
                MinimumHeightRequest = 40,
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = headerGrid
            };
            headerFrame.SetBinding(VisualElement.FlowDirectionProperty, new Binding("BindingContext.ExcelDirection", source: this));

            var footerGrid = new Grid
            {
                ColumnSpacing = 2,
                Margin = new Thickness(10, 0, 10, 0),
                BackgroundColor = Color.Yellow,
                RowDefinitions =
                                {
                                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                                },
                ColumnDefinitions =
                                {
                                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                                },
            };
            footerGrid.SetBinding(VisualElement.FlowDirectionProperty, new Binding("BindingContext.ExcelDirection", source: this));
            footerGrid.Children.Add(new Label
            {
                Padding = new Thickness(0, 5, 0, 5),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = SmartAccount.Models.lang.Total
            }, 1, 0);
            var totalDebit = new Label
            {
                Padding = new Thickness(0, 5, 0, 5),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.Red
            };
            totalDebit.SetBinding(Label.TextProperty, new Binding { StringFormat = App.AmtFormat, Path = "TotalDebit" });
            footerGrid.Children.Add(totalDebit, 2, 0);
            var totalCredit = new Label
            {
                Padding = new Thickness(0, 5, 0, 5),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.Green
            };
            totalCredit.SetBinding(Label.TextProperty, new Binding { StringFormat = App.AmtFormat, Path = "TotalCredit" });
            footerGrid.Children.Add(totalCredit, 3, 0);

            var listView = new ListView
            {
                HasUnevenRows = true,
                RowHeight = -1,
                Header = new StackLayout
                {
                    Children = { headerFrame }
                },
                ItemTemplate = CreateEntryTemplate(),
                Footer = footerGrid
            };
            listView.SetBinding(VisualElement.FlowDirectionProperty, new Binding("BindingContext.ExcelDirection", source: this));
            listView.SetBinding(ListView.ItemsSourceProperty, new Binding("BindingContext.Items", source: this));
            mainLayout.Children.Add(listView);

            var busyIndicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            mainLayout.Children.Add(busyIndicator);

            var importButton = new MyButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Left, 0),
                Padding = new Thickness(20, 0, 20, 0),
                ImageSource = "getexcel",
                Text = SmartAccount.Models.lang.ImportExcel,
                Style = (Style)Application.Current.Resources["ButtonStyle"]
            };
            importButton.SetBinding(Button.CommandProperty, "LoadItems");
            mainLayout.Children.Add(importButton);

            var saveButton = new MyButton
            {
                Margin = new Thickness(0, 5, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(20, 0, 20, 0),
                Text = SmartAccount.Models.lang.Save,
                Style = (Style)Application.Current.Resources["ButtonStyle"]
            };
            saveButton.Clicked += Save_Clicked;
            saveButton.Triggers.Add(new DataTrigger(typeof(MyButton))
            {
                Binding = new Binding { Path = "DocNumber", Converter = (IValueConverter)Resources["IsItemNull"] },
                Value = "True",
                Setters =
                {
                    new Setter { Property = VisualElement.IsEnabledProperty, Value = false },
                }
            });
            saveButton.Triggers.Add(new DataTrigger(typeof(MyButton))
            {
                Binding = new Binding { Path = "IsSearching" },
                Value = "True",
                Setters =
                {
                    new Setter { Property = VisualElement.IsVisibleProperty, Value = false },
                }
            });
            mainLayout.Children.Add(saveButton);

            Content = mainLayout;
        }
    }
}
