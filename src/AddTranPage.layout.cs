/*
 * Builds the transaction page's controls in code and wires their events to the page's handlers.
 */
#pragma warning disable 1591

using System;
using Xamarin.Forms;
using SmartAccount.CustomControls;
using SmartAccount.Models;

namespace SmartAccount {
    
    
    /// <summary>
    /// AddTranPage
    /// </summary>
    public partial class AddTranPage : ContentPage {
        
        /// <summary>
        /// The two pickers sit offscreen at TranslationY -40000, and the hidden suggestion lists
        /// overlay grid rows 1 and 2.
        /// </summary>
        private void InitializeComponent() {
            Title = Models.lang.Tran;
            Resources.Add("GroupName", new global::SmartAccount.Behavior.GroupName());

            // MenuItem: report
            var reportItem = new ToolbarItem {
                Name = "MenuItem3",
                Order = ToolbarItemOrder.Primary,
                Text = Models.lang.Rprt,
                Priority = 0
            };
            reportItem.Activated += Report;
            ToolbarItems.Add(reportItem);

            // MenuItem: spreadsheet export
            var excelItem = new ToolbarItem {
                Name = "MenuItem1",
                Order = ToolbarItemOrder.Primary,
                Priority = 1,
                IconImageSource = new FontImageSource {
                    Glyph = "\uF1C3",
                    Color = Color.White,
                    FontFamily = "FA-S",
                    Size = 25
                }
            };
            excelItem.Activated += Excel_Clicked;
            ToolbarItems.Add(excelItem);

            // MenuItem: tran report
            var tranReportItem = new ToolbarItem {
                Name = "MenuItem2",
                Order = ToolbarItemOrder.Primary,
                Priority = 2,
                IconImageSource = new FontImageSource {
                    Glyph = "\uF1C1",
                    Color = Color.White,
                    FontFamily = "FA-S",
                    Size = 25
                }
            };
            tranReportItem.Activated += TrReport;
            ToolbarItems.Add(tranReportItem);

            var rootLayout = new StackLayout {
                Padding = 10,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var mainGrid = new Grid();
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = 40 });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Entry account name
            AccNameList = new Entry {
                StyleId = "AccNameList",
                HorizontalTextAlignment = TextAlignment.Center,
                Placeholder = Models.lang.Name
            };
            Grid.SetRow(AccNameList, 0);
            Grid.SetColumnSpan(AccNameList, 2);
            Grid.SetColumn(AccNameList, 0);
            AccNameList.Focused += Entry_Fouced;
            AccNameList.TextChanged += Entry_TextChanged;
            mainGrid.Children.Add(AccNameList);

            // Label no cash
            LType = new Label {
                StyleId = "LType",
                IsVisible = false,
                HorizontalOptions = LayoutOptions.Start,
                Padding = new Thickness(0, 10, 0, 0),
                TextColor = Color.Black,
                Text = Models.lang.noCash
            };
            Grid.SetRow(LType, 0);
            Grid.SetColumn(LType, 2);
            mainGrid.Children.Add(LType);

            // check box
            chknocash = new CheckBox {
                StyleId = "chknocash",
                IsVisible = false,
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetRow(chknocash, 0);
            Grid.SetColumn(chknocash, 1);
            chknocash.CheckedChanged += OnCheckedChanged;
            mainGrid.Children.Add(chknocash);

            var inputLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(inputLayout, 1);
            Grid.SetColumnSpan(inputLayout, 3);

            var toolsGrid = new Grid();

            // Picker currency
            pickOfCUR = new Picker {
                StyleId = "pickOfCUR",
                Title = Models.lang._chCur,
                IsVisible = true,
                TranslationY = -40000,
                HorizontalOptions = LayoutOptions.End,
                ItemDisplayBinding = new Binding("CurName"),
                BackgroundColor = Color.White
            };
            pickOfCUR.SelectedIndexChanged += pickOfCUR_SelectedIndexChanged;
            toolsGrid.Children.Add(pickOfCUR);

            // Picker transaction type
            pickOfTrType = new Picker {
                StyleId = "pickOfTrType",
                IsVisible = true,
                TranslationY = -40000,
                Title = Models.lang._trType,
                ItemDisplayBinding = new Binding("Tran_Type"),
                BackgroundColor = Color.FromRgb(190, 75, 71)
            };
            pickOfTrType.SelectedIndexChanged += pickOfTrType_SelectedIndexChanged;
            pickOfTrType.SetBinding(Picker.SelectedItemProperty, new Binding("Id"));
            toolsGrid.Children.Add(pickOfTrType);

            // calculator image
            calc = new Image {
                StyleId = "calc",
                HorizontalOptions = LayoutOptions.End,
                Source = new FontImageSource {
                    Glyph = "\uF1EC",
                    Color = Color.FromRgb(129, 130, 130),
                    FontFamily = "FA-S",
                    Size = 27
                }
            };
            Grid.SetRow(calc, 0);
            Grid.SetColumn(calc, 5);
            toolsGrid.Children.Add(calc);

            // Reminder
            Reminder = new Image {
                StyleId = "Reminder",
                HorizontalOptions = LayoutOptions.End,
                Margin = 1,
                Source = new FontImageSource {
                    Glyph = "\uF073",
                    Color = Color.FromRgb(129, 130, 130),
                    FontFamily = "FA-S",
                    Size = 27
                }
            };
            Grid.SetRow(Reminder, 0);
            Grid.SetColumn(Reminder, 4);
            toolsGrid.Children.Add(Reminder);

            // camera
            camera = new Image {
                StyleId = "camera",
                HorizontalOptions = LayoutOptions.End,
                Margin = 1,
                HeightRequest = 30,
                Source = new FontImageSource {
                    Glyph = "\uF030",
                    Color = Color.FromRgb(129, 130, 130),
                    FontFamily = "FA-S",
                    Size = 27
                }
            };
            Grid.SetRow(camera, 0);
            Grid.SetColumn(camera, 3);
            toolsGrid.Children.Add(camera);

            // btnPcker Currencies
            BtnPkrCUR = new MyButton {
                StyleId = "BtnPkrCUR",
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.End,
                Padding = 2,
                Margin = new Thickness(0, 5, 0, 5),
                BorderRadius = 10,
                BackgroundColor = Color.FromRgb(190, 75, 71),
                TextColor = Color.White
            };
            Grid.SetRow(BtnPkrCUR, 0);
            Grid.SetColumn(BtnPkrCUR, 2);
            BtnPkrCUR.Clicked += BtnPkrCUR_Clicked;
            toolsGrid.Children.Add(BtnPkrCUR);

            // btn Transaction Type
            GetTRtype = new MyButton {
                StyleId = "GetTRtype",
                BorderRadius = 10,
                Padding = 2,
                TextColor = Color.White,
                Margin = new Thickness(10, 5, 0, 5),
                Text = Models.lang._trType,
                HeightRequest = 35,
                BackgroundColor = Color.FromRgb(190, 75, 71)
            };
            Grid.SetColumnSpan(GetTRtype, 2);
            Grid.SetRow(GetTRtype, 0);
            Grid.SetColumn(GetTRtype, 0);
            GetTRtype.Clicked += GetTRtype_Clicked;
            toolsGrid.Children.Add(GetTRtype);

            var emptyLabel = new Label();
            Grid.SetRow(emptyLabel, 0);
            Grid.SetColumn(emptyLabel, 1);
            toolsGrid.Children.Add(emptyLabel);

            // indicator
            _isBusy = new ActivityIndicator {
                StyleId = "_isBusy"
            };
            toolsGrid.Children.Add(_isBusy);

            inputLayout.Children.Add(toolsGrid);

            var entryGrid = new Grid {
                Margin = 0,
                VerticalOptions = LayoutOptions.Fill
            };

            // entry amount
            _Amnt = new MyEntery {
                StyleId = "_Amnt",
                Placeholder = Models.lang.Amount,
                PlaceholderColor = Color.Gray,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 0, 1, 0),
                Keyboard = Keyboard.Numeric
            };
            Grid.SetRow(_Amnt, 0);
            Grid.SetColumn(_Amnt, 0);
            _Amnt.Behaviors.Add(new NumericValidationBehavior());
            entryGrid.Children.Add(_Amnt);

            // entry date
            _DatePicker = new DatePicker {
                StyleId = "_DatePicker",
                FontSize = 15,
                Format = "yyyy-MM-dd",
                MinimumDate = new DateTime(2000, 1, 1),
                MaximumDate = new DateTime(2100, 12, 31)
            };
            Grid.SetRow(_DatePicker, 0);
            Grid.SetColumn(_DatePicker, 1);
            _DatePicker.DateSelected += _DatePicker_DateSelected;
            entryGrid.Children.Add(_DatePicker);

            // detail
            _Note = new Entry {
                StyleId = "_Note",
                PlaceholderColor = Color.Gray,
                HorizontalTextAlignment = TextAlignment.Center,
                Placeholder = Models.lang._details
            };
            _Note.TextChanged += Detail_TextChanged;
            Grid.SetRow(_Note, 1);
            Grid.SetColumnSpan(_Note, 2);
            entryGrid.Children.Add(_Note);

            inputLayout.Children.Add(entryGrid);
            mainGrid.Children.Add(inputLayout);

            var tranLayout = new StackLayout();
            Grid.SetRow(tranLayout, 2);
            Grid.SetColumnSpan(tranLayout, 3);

            var buttonsLayout = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 0, 10, 0),
                Margin = 0
            };

            // credit
            btn1 = new MyButton {
                StyleId = "btn1",
                Text = Models.lang.Credit,
                ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Left, 0),
                Style = (Style)Application.Current.Resources["ButtonStyle"],
                ImageSource = "Up.png"
            };
            btn1.Clicked += Credit_Clicked;
            buttonsLayout.Children.Add(btn1);

            // debit
            btn2 = new MyButton {
                StyleId = "btn2",
                Text = Models.lang.Debit,
                ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Left, 0),
                Style = (Style)Application.Current.Resources["ButtonStyle"],
                ImageSource = "Down.png"
            };
            btn2.Clicked += Debit_Clicked;
            buttonsLayout.Children.Add(btn2);

            tranLayout.Children.Add(buttonsLayout);

            // trans list
            list = new ListView(ListViewCachingStrategy.RecycleElement) {
                StyleId = "list",
                SeparatorColor = Color.FromRgb(0, 118, 202),
                HasUnevenRows = true,
                RowHeight = -1,
                ItemTemplate = new DataTemplate(LoadTranTemplate)
            };
            list.ItemSelected += ltran_ItemSelected;
            tranLayout.Children.Add(list);

            mainGrid.Children.Add(tranLayout);

            // _ListView
            _ListView = new ListView {
                StyleId = "_ListView",
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Fill,
                IsVisible = false,
                HeightRequest = 120,
                BackgroundColor = Color.FromRgb(234, 234, 234),
                ItemTemplate = new DataTemplate(LoadAccountNameTemplate)
            };
            Grid.SetRow(_ListView, 1);
            Grid.SetColumnSpan(_ListView, 3);
            _ListView.ItemSelected += list_ItemSelected;
            mainGrid.Children.Add(_ListView);

            // _ListDetail
            _ListDetail = new ListView {
                StyleId = "_ListDetail",
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Fill,
                IsVisible = false,
                HeightRequest = 120,
                BackgroundColor = Color.FromRgb(234, 234, 234),
                ItemTemplate = new DataTemplate(LoadDetailTemplate)
            };
            Grid.SetRow(_ListDetail, 2);
            Grid.SetColumnSpan(_ListDetail, 2);
            _ListDetail.ItemSelected += Detail_ItemSelected;
            mainGrid.Children.Add(_ListDetail);

            rootLayout.Children.Add(mainGrid);
            Content = rootLayout;
        }
    }
}

#pragma warning restore 1591
