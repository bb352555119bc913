/*
 * Builds the edit popup in code, binding amount, date and note fields to the binding context and
 * wiring pickers and buttons to handlers.
 */
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SQLite;
using SQLiteNetExtensions;
using SQLiteNetExtensions.Extensions;
using System;
using SmartAccount.CustomControls;
using SmartAccount.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAccount
{
    public partial class EditTran : PopupPage
    {
        public EditTran()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both pickers stay visible but are moved 40000 units offscreen, so they are never seen on
        /// the page itself.
        /// </summary>
        private void InitializeComponent()
        {
            var textStyleHead = new Style(typeof(Label));
            textStyleHead.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 18d });
            textStyleHead.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.End });
            textStyleHead.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
            Resources = new ResourceDictionary();
            Resources.Add("TextStyleHead", textStyleHead);

            var buttonStyle = (Style)Application.Current.Resources["ButtonStyle"];
            var iconColor = new Color(0.5058823823928833, 0.5098039507865906, 0.5098039507865906, 1d);

            // Header row: hidden pickers, cancel icon, type button, reminder icon
            var headerGrid = new Grid();
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });

            pickOfUType = new Picker
            {
                IsVisible = true,
                TranslationY = -40000d,
                Title = Models.lang._trType,
                ItemDisplayBinding = new Binding("Tran_Type")
            };
            Grid.SetColumn(pickOfUType, 1);
            pickOfUType.SelectedIndexChanged += pickOfUType_SelectedIndexChanged;
            headerGrid.Children.Add(pickOfUType);

            pickOfFiles = new Picker
            {
                IsVisible = true,
                TranslationY = -40000d,
                Title = Models.lang.picSource,
                HorizontalOptions = LayoutOptions.End,
                ItemDisplayBinding = new Binding("name"),
                BackgroundColor = Color.White
            };
            Grid.SetColumn(pickOfFiles, 1);
            pickOfFiles.SelectedIndexChanged += pickOfFiles_SelectedIndexChanged;
            headerGrid.Children.Add(pickOfFiles);

            Cancel = new Image
            {
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(1d),
                Source = new FontImageSource { Glyph = "\uF030", Color = iconColor, FontFamily = "FA-S", Size = 27d }
            };
            Grid.SetRow(Cancel, 0);
            Grid.SetColumn(Cancel, 0);
            headerGrid.Children.Add(Cancel);

            GetTRtype = new MyButton
            {
                BorderRadius = 10,
                Padding = new Thickness(1d),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = Models.lang._trType,
                HeightRequest = 25d,
                Margin = new Thickness(0d),
                BackgroundColor = new Color(0.7450980544090271, 0.29411765933036804, 0.27843138575553894, 1d)
            };
            Grid.SetRow(GetTRtype, 0);
            Grid.SetColumn(GetTRtype, 1);
            GetTRtype.Clicked += GetTRtype_Clicked;
            headerGrid.Children.Add(GetTRtype);

            Reminder = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(1d),
                Source = new FontImageSource { Glyph = "\uF073", Color = iconColor, FontFamily = "FA-S", Size = 27d }
            };
            Grid.SetRow(Reminder, 0);
            Grid.SetColumn(Reminder, 2);
            headerGrid.Children.Add(Reminder);

            // Amounts, date and note
            var detailGrid = new Grid { Margin = new Thickness(0d) };
            detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            lbl1 = new Label { HorizontalOptions = LayoutOptions.Center, Text = Models.lang.Debit, Style = textStyleHead };
            Grid.SetRow(lbl1, 0);
            Grid.SetColumn(lbl1, 0);
            detailGrid.Children.Add(lbl1);

            _AmntD = new Entry
            {
                FontSize = 18d,
                PlaceholderColor = Color.Gray,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0d, 0d, 1d, 0d),
                Keyboard = Keyboard.Numeric
            };
            _AmntD.SetBinding(Entry.TextProperty, new Binding("Debit", stringFormat: App.AmtFormat));
            Grid.SetRow(_AmntD, 0);
            Grid.SetColumn(_AmntD, 1);
            _AmntD.Behaviors.Add(new NumericValidationBehavior());
            detailGrid.Children.Add(_AmntD);

            lbl2 = new Label { HorizontalOptions = LayoutOptions.Center, Text = Models.lang.Credit, Style = textStyleHead };
            Grid.SetRow(lbl2, 1);
            Grid.SetColumn(lbl2, 0);
            detailGrid.Children.Add(lbl2);

            _AmntC = new Entry
            {
                FontSize = 18d,
                PlaceholderColor = Color.Gray,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0d, 0d, 1d, 0d),
                Keyboard = Keyboard.Numeric
            };
            _AmntC.SetBinding(Entry.TextProperty, new Binding("Credit", stringFormat: App.AmtFormat));
            Grid.SetRow(_AmntC, 1);
            Grid.SetColumn(_AmntC, 1);
            _AmntC.Behaviors.Add(new NumericValidationBehavior());
            detailGrid.Children.Add(_AmntC);

            lbl3 = new Label { HorizontalOptions = LayoutOptions.Center, Text = Models.lang.Date, Style = textStyleHead };
            Grid.SetRow(lbl3, 2);
            Grid.SetColumn(lbl3, 0);
            detailGrid.Children.Add(lbl3);

            _DatePicker = new DatePicker
            {
                FontSize = 15d,
                HorizontalOptions = LayoutOptions.Center,
                Format = "yyyy-MM-dd",
                MinimumDate = new DateTime(2000, 1, 1),
                MaximumDate = new DateTime(2100, 12, 31)
            };
            Grid.SetRow(_DatePicker, 2);
            Grid.SetColumn(_DatePicker, 1);
            _DatePicker.DateSelected += _DatePicker_DateSelected;
            detailGrid.Children.Add(_DatePicker);

            _Note = new Entry
            {
                PlaceholderColor = Color.Gray,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Placeholder = Models.lang.Details
            };
            _Note.TextChanged += Entry_TextChanged;
            _Note.SetBinding(Entry.TextProperty, new Binding("Note"));
            Grid.SetRow(_Note, 3);
            Grid.SetColumnSpan(_Note, 2);
            detailGrid.Children.Add(_Note);

            var headerStack = new StackLayout();
            headerStack.Children.Add(headerGrid);
            headerStack.Children.Add(detailGrid);
            Grid.SetRow(headerStack, 0);

            // Save, delete and share buttons
            var buttonGrid = new Grid { Padding = new Thickness(5d, 0d, 5d, 0d) };
            Grid.SetRow(buttonGrid, 1);

            btn1 = new MyButton { Text = Models.lang.Save, HorizontalOptions = LayoutOptions.Center, Style = buttonStyle };
            Grid.SetRow(btn1, 0);
            Grid.SetColumn(btn1, 0);
            btn1.Clicked += OnUpdate_Clicked;
            buttonGrid.Children.Add(btn1);

            btn2 = new MyButton { Text = Models.lang.Del, HorizontalOptions = LayoutOptions.Center, Style = buttonStyle };
            Grid.SetRow(btn2, 0);
            Grid.SetColumn(btn2, 1);
            btn2.Clicked += DelBtn_Clicked;
            buttonGrid.Children.Add(btn2);

            var shareButton = new MyButton { Image = "shareTR.png", HorizontalOptions = LayoutOptions.Center, Style = buttonStyle };
            Grid.SetRow(shareButton, 0);
            Grid.SetColumn(shareButton, 2);
            shareButton.Clicked += TranShare_Clicked;
            buttonGrid.Children.Add(shareButton);

            _ListView = new ListView
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Fill,
                IsVisible = false,
                HeightRequest = 120d,
                BackgroundColor = new Color(0.9176470637321472, 0.9176470637321472, 0.9176470637321472, 1d)
            };
            Grid.SetRow(_ListView, 1);
            _ListView.ItemSelected += list_ItemSelected;

            var mainGrid = new Grid();
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var outerStack = new StackLayout
            {
                Margin = new Thickness(30d),
                Padding = new Thickness(10d),
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            _ListView.ItemTemplate = NameItemTemplate;

            mainGrid.Children.Add(headerStack);
            mainGrid.Children.Add(buttonGrid);
            mainGrid.Children.Add(_ListView);
            outerStack.Children.Add(mainGrid);
            Content = outerStack;
        }
    }
}
