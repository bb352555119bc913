/*
 * Builds the voucher form in code and binds its controls to the BindingContext; a hidden detail
 * list and busy indicator share the form's grid row.
 */
using SmartAccount.Call;
using SmartAccount.Models;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SmartAccount
{
  public partial class VoucherPage : ContentPage
  {
    /// <summary>
    /// Named controls are assigned here and registered in the page's name scope.
    /// </summary>
    private void InitializeComponent()
    {
      var accentColor = new Color(0.27450981736183167, 0.5333333611488342, 0.95686274766922, 1.0);
      var fieldColor = new Color(0.9019607901573181, 0.8941176533699036, 0.8941176533699036, 1.0);
      var iconColor = new Color(0.5058823823928833, 0.5098039507865906, 0.5098039507865906, 1.0);
      var listColor = new Color(0.9176470637321472, 0.9176470637321472, 0.9176470637321472, 1.0);

      FlowDirection = GetDirection._GetDirectionD;
      this.SetBinding(Page.TitleProperty, "Title");

      var rootLayout = new StackLayout();

      // Header
      var headerLayout = new StackLayout
      {
        Margin = new Thickness(0, 30, 0, 0),
        Orientation = StackOrientation.Horizontal,
        HorizontalOptions = LayoutOptions.CenterAndExpand
      };
      headerLayout.Children.Add(new Image
      {
        HorizontalOptions = LayoutOptions.StartAndExpand,
        Source = new FontImageSource { Glyph = "\uF05A", Color = Color.Gray, FontFamily = "FA-S", Size = 20 }
      });
      headerLayout.Children.Add(new Label
      {
        Text = Models.lang.Design,
        HorizontalOptions = LayoutOptions.Center,
        FontSize = 14
      });
      rootLayout.Children.Add(headerLayout);

      var contentGrid = new Grid
      {
        Padding = new Thickness(20, 10, 20, 20),
        BackgroundColor = Color.White,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        RowSpacing = 0
      };
      contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
      contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });

      var scrollView = new ScrollView
      {
        HorizontalOptions = LayoutOptions.FillAndExpand,
        VerticalOptions = LayoutOptions.FillAndExpand
      };
      Grid.SetRow(scrollView, 0);

      var formGrid = new Grid
      {
        BackgroundColor = Color.White,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        RowSpacing = 0
      };
      formGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
      formGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
      formGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
      for (int row = 0; row < 11; row++)
        formGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

      // Row 0: title, date and voucher number
      var titleLayout = new StackLayout
      {
        HorizontalOptions = LayoutOptions.FillAndExpand,
        Spacing = 0,
        Margin = new Thickness(0, 0, 0, 10)
      };
      Grid.SetRow(titleLayout, 0);
      Grid.SetColumnSpan(titleLayout, 3);

      var titleFrame = new Frame
      {
        CornerRadius = 10f,
        Padding = new Thickness(0),
        BorderColor = accentColor,
        Margin = new Thickness(0, 0, 0, 5)
      };
      var titleEntry = new Entry
      {
        HorizontalOptions = LayoutOptions.FillAndExpand,
        BackgroundColor = fieldColor,
        HorizontalTextAlignment = TextAlignment.Center,
        TextColor = Color.Red,
        FontAttributes = FontAttributes.Bold
      };
      titleEntry.SetBinding(Entry.TextProperty, "Title");
      titleFrame.Content = titleEntry;
      titleLayout.Children.Add(titleFrame);

      var dateNumberGrid = new Grid();

      var dateLayout = new StackLayout
      {
        Orientation = StackOrientation.Horizontal,
        Spacing = 0,
        HorizontalOptions = LayoutOptions.Start
      };
      Grid.SetColumn(dateLayout, 0);
      var dateFormatted = new FormattedString();
      dateFormatted.Spans.Add(new Span { Text = Models.lang.Date });
      dateFormatted.Spans.Add(new Span { Text = " : " });
      dateLayout.Children.Add(new Label
      {
        FontSize = 14,
        VerticalTextAlignment = TextAlignment.Center,
        WidthRequest = 55,
        LineBreakMode = LineBreakMode.TailTruncation,
        TextColor = accentColor,
        FormattedText = dateFormatted
      });
      var dateValueLabel = new Label
      {
        VerticalTextAlignment = TextAlignment.Center,
        FontSize = 13
      };
      dateValueLabel.SetBinding(Label.TextProperty, new Binding("Transaction.TranDate", stringFormat: App.TimeFormat));
      dateLayout.Children.Add(dateValueLabel);
      dateNumberGrid.Children.Add(dateLayout);

      var numberLayout = new StackLayout
      {
        Orientation = StackOrientation.Horizontal,
        Spacing = 0,
        HorizontalOptions = LayoutOptions.End
      };
      Grid.SetColumn(numberLayout, 1);
      var numberFormatted = new FormattedString();
      numberFormatted.Spans.Add(new Span { Text = Models.lang.VNumber, FontSize = 14 });
      numberFormatted.Spans.Add(new Span { Text = " : " });
      numberLayout.Children.Add(new Label
      {
        FontSize = 14,
        VerticalTextAlignment = TextAlignment.Center,
        LineBreakMode = LineBreakMode.TailTruncation,
        TextColor = accentColor,
        FormattedText = numberFormatted
      });
      var numberFrame = new Frame
      {
        CornerRadius = 10f,
        HeightRequest = 40,
        BorderColor = accentColor,
        Padding = new Thickness(2, 0, 2, 0)
      };
      var numberEntry = new Entry
      {
        WidthRequest = 70,
        BackgroundColor = fieldColor,
        HorizontalTextAlignment = TextAlignment.Center,
        FontSize = 14,
        HorizontalOptions = LayoutOptions.End,
        TextColor = Color.Red,
        Keyboard = Keyboard.Numeric
      };
      numberEntry.SetBinding(Entry.TextProperty, "Transaction.DocNo");
      numberFrame.Content = numberEntry;
      numberLayout.Children.Add(numberFrame);
      dateNumberGrid.Children.Add(numberLayout);

      titleLayout.Children.Add(dateNumberGrid);
      formGrid.Children.Add(titleLayout);

      // Row 1: due date and currency
      var dueGrid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand };
      Grid.SetColumnSpan(dueGrid, 3);
      Grid.SetRow(dueGrid, 1);
      Grid.SetColumn(dueGrid, 0);
      dueGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
      dueGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
      dueGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
      dueGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

      var dueLayout = new StackLayout
      {
        Padding = new Thickness(0),
        Orientation = StackOrientation.Horizontal,
        HorizontalOptions = LayoutOptions.Start
      };
      Grid.SetColumn(dueLayout, 0);
      Grid.SetRow(dueLayout, 0);
      Reminder = new Image
      {
        HorizontalOptions = LayoutOptions.Start,
        WidthRequest = 50,
        Source = new FontImageSource { Glyph = "\uF073", Color = iconColor, FontFamily = "FA-S", Size = 25 }
      };
      dueLayout.Children.Add(Reminder);
      dueLayout.Children.Add(new Label
      {
        FontSize = 13,
        Text = Models.lang.dDate,
        LineBreakMode = LineBreakMode.TailTruncation,
        VerticalTextAlignment = TextAlignment.Center,
        TextColor = accentColor
      });
      var dueFrame = new Frame
      {
        WidthRequest = 95,
        CornerRadius = 5f,
        VerticalOptions = LayoutOptions.Center,
        BorderColor = accentColor,
        Padding = new Thickness(2)
      };
      var dueValueLabel = new Label
      {
        Margin = new Thickness(0),
        HorizontalTextAlignment = TextAlignment.Center,
        LineBreakMode = LineBreakMode.TailTruncation,
        FontSize = 13,
        HorizontalOptions = LayoutOptions.Center
      };
      dueValueLabel.SetBinding(Label.TextProperty, "DueDate");
      dueFrame.Content = dueValueLabel;
      dueLayout.Children.Add(dueFrame);
      dueGrid.Children.Add(dueLayout);

      var currencyLabel = new Label
      {
        FontSize = 14,
        TextColor = Color.Red,
        HorizontalTextAlignment = TextAlignment.Center,
        LineBreakMode = LineBreakMode.TailTruncation,
        VerticalTextAlignment = TextAlignment.Center
      };
      currencyLabel.SetBinding(Label.TextProperty, "CurrentCurrency");
      Grid.SetColumn(currencyLabel, 1);
      Grid.SetRow(currencyLabel, 0);
      dueGrid.Children.Add(currencyLabel);

      var dueLine = new BoxView
      {
        HeightRequest = 1,
        Color = accentColor
      };
      Grid.SetRow(dueLine, 1);
      Grid.SetColumnSpan(dueLine, 2);
      dueGrid.Children.Add(dueLine);
      formGrid.Children.Add(dueGrid);

      // Row 2: beneficiary and customer
      var beneficiaryEntry = new Entry
      {
        Margin = new Thickness(0, 15, 0, 0),
        MaxLength = 25,
        BackgroundColor = fieldColor,
        VerticalTextAlignment = TextAlignment.Center,
        HorizontalOptions = LayoutOptions.Start,
        FontSize = 14,
        TextColor = accentColor
      };
      beneficiaryEntry.SetBinding(Entry.TextProperty, "BNFT");
      Grid.SetRow(beneficiaryEntry, 2);
      Grid.SetColumn(beneficiaryEntry, 0);
      formGrid.Children.Add(beneficiaryEntry);

      var custNameFrame = new Frame
      {
        CornerRadius = 10f,
        Margin = new Thickness(0, 15, 0, 0),
        BorderColor = accentColor,
        Padding = new Thickness(2, 0, 2, 0)
      };
      Grid.SetRow(custNameFrame, 2);
      Grid.SetColumn(custNameFrame, 1);
      Grid.SetColumnSpan(custNameFrame, 2);
      CustName = new Entry
      {
        FontSize = 14,
        BackgroundColor = fieldColor,
        HorizontalTextAlignment = TextAlignment.Start,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        Keyboard = Keyboard.Text
      };
      CustName.SetBinding(Entry.TextProperty, "Transaction.CustName");
      custNameFrame.Content = CustName;
      formGrid.Children.Add(custNameFrame);

      // Row 3: amount
      var amountLabel = new Label
      {
        VerticalTextAlignment = TextAlignment.Center,
        Text = Models.lang.AmountV,
        HorizontalOptions = LayoutOptions.Start,
        FontSize = 14,
        TextColor = accentColor
      };
      Grid.SetRow(amountLabel, 3);
      Grid.SetColumn(amountLabel, 0);
      formGrid.Children.Add(amountLabel);

      var amountFrame = new Frame
      {
        Margin = new Thickness(0, 5, 0, 5),
        HeightRequest = 40,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        CornerRadius = 10f,
        BorderColor = accentColor,
        Padding = new Thickness(2, 0, 2, 0)
      };
      Grid.SetRow(amountFrame, 3);
      Grid.SetColumn(amountFrame, 1);
      Grid.SetColumnSpan(amountFrame, 2);
      var amountValueLabel = new Label
      {
        VerticalTextAlignment = TextAlignment.Center,
        FontSize = 14,
        HorizontalTextAlignment = TextAlignment.Center,
        Margin = new Thickness(0, 0, 1, 0)
      };
      amountValueLabel.SetBinding(Label.TextProperty, "Amount");
      amountFrame.Content = amountValueLabel;
      formGrid.Children.Add(amountFrame);

      // Row 4: cash / cheque
      var cashLabel = new Label
      {
        VerticalTextAlignment = TextAlignment.Center,
        Text = Models.lang.CashV,
        HorizontalOptions = LayoutOptions.Start,
        FontSize = 14,
        TextColor = accentColor
      };
      Grid.SetRow(cashLabel, 4);
      Grid.SetColumn(cashLabel, 0);
      formGrid.Children.Add(cashLabel);

      var chequeFrame = new Frame
      {
        CornerRadius = 10f,
        BorderColor = accentColor,
        Padding = new Thickness(2, 0, 2, 0)
      };
      Grid.SetRow(chequeFrame, 4);
      Grid.SetColumn(chequeFrame, 1);
      Grid.SetColumnSpan(chequeFrame, 2);
      var chequeEntry = new Entry
      {
        BackgroundColor = fieldColor,
        FontSize = 14,
        HorizontalTextAlignment = TextAlignment.Center,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        Keyboard = Keyboard.Text
      };
      chequeEntry.SetBinding(Entry.TextProperty, "Transaction.ChequeNo");
      chequeFrame.Content = chequeEntry;
      formGrid.Children.Add(chequeFrame);

      // Row 5: details
      var beingLabel = new Label
      {
        VerticalTextAlignment = TextAlignment.Start,
        Padding = new Thickness(0, 12, 0, 0),
        Text = Models.lang.Being,
        HorizontalOptions = LayoutOptions.Start,
        FontSize = 14,
        TextColor = accentColor
      };
      Grid.SetRow(beingLabel, 5);
      Grid.SetColumn(beingLabel, 0);
      formGrid.Children.Add(beingLabel);

      var noteFrame = new Frame
      {
        Margin = new Thickness(0, 5, 0, 20),
        CornerRadius = 10f,
        BorderColor = accentColor,
        Padding = new Thickness(2, 0, 2, 0)
      };
      Grid.SetRow(noteFrame, 5);
      Grid.SetColumn(noteFrame, 1);
      Grid.SetColumnSpan(noteFrame, 2);
      _Note = new Editor
      {
        HeightRequest = 70,
        BackgroundColor = fieldColor,
        FontSize = 14,
        PlaceholderColor = Color.Gray,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        VerticalOptions = LayoutOptions.FillAndExpand
      };
      _Note.SetBinding(Editor.TextProperty, "Transaction.VoucherDetails");
      _Note.TextChanged += Detail_TextChanged;
      noteFrame.Content = _Note;
      formGrid.Children.Add(noteFrame);

      // Row 6: accountant and receiver
      var accountantEntry = new Entry
      {
        WidthRequest = 100,
        HorizontalTextAlignment = TextAlignment.Center,
        MaxLength = 12,
        BackgroundColor = fieldColor,
        HorizontalOptions = LayoutOptions.Start,
        FontSize = 14,
        TextColor = accentColor
      };
      accountantEntry.SetBinding(Entry.TextProperty, "Accountant");
      Grid.SetRow(accountantEntry, 6);
      Grid.SetColumn(accountantEntry, 0);
      formGrid.Children.Add(accountantEntry);

      var spacerLabel = new Label
      {
        Text = " ",
        HorizontalOptions = LayoutOptions.FillAndExpand
      };
      Grid.SetRow(spacerLabel, 6);
      Grid.SetColumn(spacerLabel, 1);
      formGrid.Children.Add(spacerLabel);

      var receiverLabel = new Label
      {
        Text = Models.lang.Receiver,
        HorizontalOptions = LayoutOptions.Start,
        VerticalOptions = LayoutOptions.Center,
        FontSize = 14,
        TextColor = accentColor
      };
      Grid.SetRow(receiverLabel, 6);
      Grid.SetColumn(receiverLabel, 2);
      formGrid.Children.Add(receiverLabel);

      // Row 7: signature lines
      var leftDotsLabel = new Label
      {
        Text = "............................",
        HorizontalOptions = LayoutOptions.Start,
        FontSize = 14,
        TextColor = Color.Black
      };
      Grid.SetRow(leftDotsLabel, 7);
      Grid.SetColumn(leftDotsLabel, 0);
      formGrid.Children.Add(leftDotsLabel);

      var middleLabel = new Label { HorizontalOptions = LayoutOptions.FillAndExpand };
      Grid.SetRow(middleLabel, 7);
      Grid.SetColumn(middleLabel, 1);
      formGrid.Children.Add(middleLabel);

      var rightDotsLabel = new Label
      {
        Text = "............................",
        HorizontalOptions = LayoutOptions.Start,
        FontSize = 14,
        TextColor = Color.Black
      };
      Grid.SetRow(rightDotsLabel, 7);
      Grid.SetColumn(rightDotsLabel, 2);
      formGrid.Children.Add(rightDotsLabel);

      // Row 8: note
      var noteGrid = new Grid
      {
        Padding = new Thickness(5, 0, 0, 0),
        BackgroundColor = accentColor
      };
      Grid.SetRow(noteGrid, 8);
      Grid.SetColumn(noteGrid, 0);
      Grid.SetColumnSpan(noteGrid, 3);
      noteGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
      noteGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

      var noteLabel = new Label
      {
        VerticalTextAlignment = TextAlignment.Start,
        Padding = new Thickness(0, 10, 0, 0),
        Text = Models.lang.Note,
        HorizontalOptions = LayoutOptions.Start,
        FontSize = 14,
        TextColor = Color.White
      };
      Grid.SetColumn(noteLabel, 0);
      noteGrid.Children.Add(noteLabel);

      var noteEditor = new Editor
      {
        BackgroundColor = accentColor,
        TextColor = Color.White,
        FontSize = 12,
        Keyboard = Keyboard.Text
      };
      noteEditor.SetBinding(Editor.TextProperty, "Note");
      Grid.SetColumn(noteEditor, 1);
      noteGrid.Children.Add(noteEditor);
      formGrid.Children.Add(noteGrid);

      // Row 9: PDF and share actions
      var actionsLayout = new StackLayout
      {
        HeightRequest = 50,
        Margin = new Thickness(0, 20, 0, 20),
        Spacing = 20,
        Orientation = StackOrientation.Horizontal,
        HorizontalOptions = LayoutOptions.CenterAndExpand
      };
      Grid.SetRow(actionsLayout, 9);
      Grid.SetColumn(actionsLayout, 0);
      Grid.SetColumnSpan(actionsLayout, 3);

      var pdfLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
      var pdfTap = new TapGestureRecognizer();
      pdfTap.SetBinding(TapGestureRecognizer.CommandProperty, "PdfCommand");
      pdfLayout.GestureRecognizers.Add(pdfTap);
      pdfLayout.Children.Add(new Label
      {
        TextColor = Color.Red,
        Text = Models.lang.Browse,
        VerticalOptions = LayoutOptions.Center
      });
      pdfLayout.Children.Add(new Image
      {
        HorizontalOptions = LayoutOptions.Center,
        BackgroundColor = Color.White,
        Source = new FontImageSource { Glyph = "\uF1C1", Color = Color.Red, FontFamily = "FA-S", Size = 30 }
      });
      actionsLayout.Children.Add(pdfLayout);
      actionsLayout.Children.Add(new Label());
      actionsLayout.Children.Add(new Label());
      actionsLayout.Children.Add(new Label());

      var shareLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
      var shareTap = new TapGestureRecognizer();
      shareTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShareTransaction");
      shareLayout.GestureRecognizers.Add(shareTap);
      shareLayout.Children.Add(new Label
      {
        TextColor = accentColor,
        Text = Models.lang.share,
        VerticalOptions = LayoutOptions.Center,
        HorizontalOptions = LayoutOptions.EndAndExpand
      });
      shareLayout.Children.Add(new Image
      {
        BackgroundColor = Color.White,
        HorizontalOptions = LayoutOptions.EndAndExpand,
        Source = new FontImageSource { Glyph = "\uF1E1", Color = accentColor, FontFamily = "FA-S", Size = 33 }
      });
      actionsLayout.Children.Add(shareLayout);
      formGrid.Children.Add(actionsLayout);

      // Row 10: back
      var backLayout = new StackLayout { HorizontalOptions = LayoutOptions.Center };
      Grid.SetRow(backLayout, 10);
      Grid.SetColumn(backLayout, 0);
      Grid.SetColumnSpan(backLayout, 3);
      var backTap = new TapGestureRecognizer();
      backTap.Tapped += TapGestureRecognizer_Tapped;
      backLayout.GestureRecognizers.Add(backTap);
      backLayout.Children.Add(new Image
      {
        HorizontalOptions = LayoutOptions.Center,
        BackgroundColor = Color.White,
        Source = new FontImageSource { Glyph = "\uF0A8", Color = iconColor, FontFamily = "FA-S", Size = 30 }
      });
      formGrid.Children.Add(backLayout);

      scrollView.Content = formGrid;
      contentGrid.Children.Add(scrollView);

      // Detail list
      _ListDetail = new ListView
      {
        VerticalOptions = LayoutOptions.Start,
        HorizontalOptions = LayoutOptions.Fill,
        IsVisible = false,
        HeightRequest = 120,
        BackgroundColor = listColor
      };
      _ListDetail.SetBinding(ListView.ItemsSourceProperty, "FEList");
      Grid.SetRow(_ListDetail, 0);
      _ListDetail.ItemSelected += Detail_ItemSelected;
      _ListDetail.ItemTemplate = CreateNameCellTemplate();
      contentGrid.Children.Add(_ListDetail);

      var busyIndicator = new ActivityIndicator
      {
        HorizontalOptions = LayoutOptions.Center,
        VerticalOptions = LayoutOptions.Center
      };
      Grid.SetRow(busyIndicator, 0);
      busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
      busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
      contentGrid.Children.Add(busyIndicator);

      rootLayout.Children.Add(contentGrid);

      INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
      NameScope.SetNameScope(this, nameScope);
      nameScope.RegisterName("Reminder", Reminder);
      nameScope.RegisterName("CustName", CustName);
      nameScope.RegisterName("_Note", _Note);
      nameScope.RegisterName("_ListDetail", _ListDetail);

      Content = rootLayout;
    }
  }
}
