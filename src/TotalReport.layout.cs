/*
 * Builds the total report page in code: a header with an offscreen currency picker, a region
 * picker and group arrows, a search bar, Name and Balance sort headers, the account list, and a
 * footer with PDF, help and SMS images.
 */
using System;
using SmartAccount.Behavior;
using SmartAccount.Call;
using SmartAccount.CustomControls;
using Xamarin.Forms;

namespace SmartAccount
{
    /// <summary>
    /// The total report's layout, built in code.
    /// </summary>
    public partial class TotalReport
    {
        /// <summary>
        /// The page itself, the source of the region picker's RegionName binding.
        /// </summary>
        TotalReport thispage1;
        Picker pickOfCUR;
        Image MBack;
        Picker PickOfRegion;
        MyButton BtnPkrCUR;
        Label currGroup;
        Image back;
        Image forward;
        SearchBar Searchbar;
        Frame _newTran;
        StackLayout Nsort;
        Label lbl1;
        StackLayout Bsort;
        Label lbl2;
        Label lbl3;
        ActivityIndicator _isBusy;
        ListView list;
        Grid _footer;
        Image Question;
        Label CurrType;
        Label Amnt;
        Label DescAmnt;
        Image _pdf;
        Image sms;

        void InitializeComponent()
        {
            thispage1 = this;
            NavigationPage.SetHasNavigationBar(this, false);
            Color headerColor = Color.FromHex("#0076CA");

            var headerGrid = new Grid
            {
                Margin = new Thickness(5, 2, 5, 2),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.Center,
                ColumnSpacing = 2,
                BackgroundColor = headerColor
            };
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.6, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });

            pickOfCUR = new Picker
            {
                IsVisible = true,
                TranslationY = -40000,
                Title = Models.lang._chCur,
                HorizontalOptions = LayoutOptions.End,
                ItemDisplayBinding = new Binding("CurName"),
                BackgroundColor = Color.White
            };
            pickOfCUR.SelectedIndexChanged += pickOfCUR_SelectedIndexChanged;
            headerGrid.Children.Add(pickOfCUR);

            MBack = new Image
            {
                Source = "MBack.png",
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 25
            };
            headerGrid.Children.Add(MBack, 0, 0);

            PickOfRegion = new Picker
            {
                IsVisible = true,
                FontSize = 15,
                TitleColor = Color.Black,
                TextColor = Color.Black,
                Title = Models.lang.Region,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ItemDisplayBinding = new Binding("Name"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            PickOfRegion.SetBinding(Picker.SelectedItemProperty, new Binding("RegionName", source: thispage1));
            PickOfRegion.SelectedIndexChanged += PickRegion_SelectedIndexChanged;

            var regionFrame = new Frame
            {
                HeightRequest = 40,
                CornerRadius = 10,
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Content = PickOfRegion
            };
            headerGrid.Children.Add(regionFrame, 2, 0);

            BtnPkrCUR = new MyButton
            {
                BorderColor = Color.White,
                HorizontalOptions = LayoutOptions.Start,
                Padding = new Thickness(0),
                HeightRequest = 20,
                BorderRadius = 10,
                BackgroundColor = Color.White,
                TextColor = Color.Black
            };
            BtnPkrCUR.Clicked += BtnPkrCUR_Clicked;
            headerGrid.Children.Add(BtnPkrCUR, 1, 0);

            currGroup = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.White
            };
            headerGrid.Children.Add(currGroup, 3, 0);

            back = new Image { Source = "Back.png", HorizontalOptions = LayoutOptions.Start };
            headerGrid.Children.Add(back, 4, 0);

            forward = new Image { Source = "Forward.png", HorizontalOptions = LayoutOptions.End };
            headerGrid.Children.Add(forward, 5, 0);

            var headerStack = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = headerColor,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            headerStack.Children.Add(headerGrid);

            var headerFrame = new Frame
            {
                FlowDirection = FlowDirection.LeftToRight,
                HasShadow = false,
                BorderColor = headerColor,
                BackgroundColor = headerColor,
                CornerRadius = 2,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                HeightRequest = 50,
                Padding = new Thickness(5, 12, 5, 3),
                Content = headerStack
            };

            var safeArea = new ContentView { Content = headerFrame };
            safeArea.Effects.Add(new SafeAreaInsetEffect());

            var bodyStack = new StackLayout { FlowDirection = GetDirection._GetDirection };

            var searchGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Margin = new Thickness(0)
            };
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            searchGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Searchbar = new SearchBar
            {
                HeightRequest = 44,
                Placeholder = Models.lang.Search,
                BackgroundColor = Color.FromHex("#EEEEEE"),
                Margin = new Thickness(0),
                TextColor = Color.Black,
                PlaceholderColor = Color.Gray,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 15
            };
            Searchbar.SearchButtonPressed += Searchbar_SearchButtonPressed;
            Searchbar.Focused += Searchbar_Focused;
            Searchbar.TextChanged += SearchBar_TextChanged;
            searchGrid.Children.Add(Searchbar, 0, 3, 0, 1);

            var searchStack = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0, 0, 10, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill
            };
            searchStack.Children.Add(searchGrid);
            bodyStack.Children.Add(searchStack);

            var sortGrid = new Grid
            {
                ColumnSpacing = 2,
                BackgroundColor = headerColor
            };
            sortGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            sortGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.6, GridUnitType.Star) });
            sortGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) });
            sortGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            Nsort = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal,
                Spacing = 5
            };
            Nsort.Children.Add(new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                Source = new FontImageSource { Glyph = "\uF0DC", Color = Color.White, FontFamily = "FA-S", Size = 20 }
            });
            lbl1 = new Label
            {
                Text = Models.lang.Name,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            Nsort.Children.Add(lbl1);
            sortGrid.Children.Add(Nsort, 2, 0);

            Bsort = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 5,
                HorizontalOptions = LayoutOptions.Center
            };
            Bsort.Children.Add(new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                Source = new FontImageSource { Glyph = "\uF0DC", Color = Color.White, FontFamily = "FA-S", Size = 20 }
            });
            lbl2 = new Label
            {
                Text = Models.lang.Bal,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Bsort.Children.Add(lbl2);
            sortGrid.Children.Add(Bsort, 1, 0);

            lbl3 = new Label
            {
                Text = Models.lang.Payment,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            sortGrid.Children.Add(lbl3, 0, 0);

            _newTran = new Frame
            {
                BorderColor = headerColor,
                CornerRadius = 2,
                Margin = new Thickness(10, 0, 10, 0),
                MinimumHeightRequest = 35,
                Padding = new Thickness(0),
                Content = sortGrid
            };
            bodyStack.Children.Add(_newTran);

            _isBusy = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            bodyStack.Children.Add(_isBusy);

            list = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                HasUnevenRows = true,
                RowHeight = -1,
                Margin = new Thickness(10, 0, 10, 0)
            };
            list.ItemSelected += list_ItemSelected;
            list.ItemTapped += List_ItemTapped;
            list.ItemTemplate = new DataTemplate(new AccountTemplate().LoadDataTemplate);
            bodyStack.Children.Add(list);

            _footer = new Grid
            {
                BackgroundColor = headerColor,
                ColumnSpacing = 5,
                Padding = new Thickness(10, 5, 10, 15),
                MinimumHeightRequest = 40
            };
            _footer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            _footer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _footer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            _footer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            _footer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _footer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _footer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            Question = new Image
            {
                Source = "QestionM.png",
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit
            };
            _footer.Children.Add(Question, 4, 0);

            CurrType = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                FontSize = 16,
                TextColor = Color.White
            };
            _footer.Children.Add(CurrType, 1, 0);

            Amnt = new Label
            {
                FlowDirection = GetDirection._GetDirectionD,
                HorizontalOptions = LayoutOptions.Start,
                FontSize = 16,
                TextColor = Color.White
            };
            _footer.Children.Add(Amnt, 2, 0);

            DescAmnt = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                FontSize = 16,
                TextColor = Color.White
            };
            _footer.Children.Add(DescAmnt, 3, 0);

            _pdf = new Image
            {
                Source = "PDF.png",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            _footer.Children.Add(_pdf, 0, 0);

            // The balances sent to every listed account (sms_Clicked), as DoTransaction's SMS image.
            sms = new Image { Source = "SMS.png", HeightRequest = 25, HorizontalOptions = LayoutOptions.Center };
            var smsTap = new TapGestureRecognizer();
            smsTap.Tapped += sms_Clicked;
            sms.GestureRecognizers.Add(smsTap);
            _footer.Children.Add(sms, 5, 0);
            bodyStack.Children.Add(_footer);

            var pageStack = new StackLayout();
            pageStack.Children.Add(safeArea);
            pageStack.Children.Add(bodyStack);
            Content = pageStack;
        }
    }
}
