/*
 * Builds the detailed report page in code: a blue header with currency, type and region selectors,
 * a filter area with dates, search and group arrows, sortable column headers, the transaction list
 * with a hidden totals footer, and a bottom bar with export icons and the balance. The constructor
 * must call InitializeComponent first, because it then sets these fields and attaches taps to
 * MBack, back, forward, _pdf and ExcelFile.
 */
using System;
using SmartAccount.Behavior;
using SmartAccount.Call;
using SmartAccount.CustomControls;
using Xamarin.Forms;

namespace SmartAccount
{
	/// <summary>
	/// The detailed report's layout, built in code.
	/// </summary>
	public partial class Report
	{
		/// <summary>
		/// The page itself, used as the source of the region picker's RegionName binding.
		/// </summary>
		Report thispage;
		Picker pickOfCUR;
		Picker pickOfType;
		Image MBack;
		MyButton BtnPkrCUR;
		MyButton BtnPkrType;
		Picker PickOfRegion;
		DatePickerCtrl _DateFrom;
		DatePickerCtrl _DateTo;
		SearchBar Searchbar;
		Label currGroup;
		Image back;
		Image forward;
		Label currentBal;
		Frame _newTran;
		StackLayout Datesort;
		Label lbl1;
		StackLayout Nsort;
		Label lbl2;
		StackLayout Dsort;
		Label lbl3;
		StackLayout Csort;
		Label lbl4;
		Label lbl5;
		ActivityIndicator _isBusy;
		ListView list;
		Grid FooterTotal;
		Label lblt;
		Label FDebit;
		Label FCredit;
		Label FTotal;
		Label lbldeff;
		Label Ttype;
		Grid _footer;
		Image _pdf;
		Image ExcelFile;
		Label CurrType;
		Label Amnt;
		Label DescAmnt;
		Label Current;

		/// <summary>
		/// The currency and type pickers stay IsVisible but are shifted 40000 units up, out of
		/// view, while BtnPkrCUR and BtnPkrType show in their place; choices still arrive through
		/// SelectedIndexChanged.
		/// </summary>
		void InitializeComponent()
		{
			thispage = this;
			NavigationPage.SetHasNavigationBar(this, false);
			BackgroundColor = Color.White;

			var blue = Color.FromHex("#0076CA");

			// top bar: currency, transaction type and region
			pickOfCUR = new Picker
			{
				IsVisible = true,
				TranslationY = -40000,
				HorizontalOptions = LayoutOptions.End,
				Title = Models.lang._chCur,
				ItemDisplayBinding = new Binding("CurName"),
				BackgroundColor = Color.White
			};
			pickOfCUR.SelectedIndexChanged += pickOfCUR_SelectedIndexChanged;

			pickOfType = new Picker
			{
				IsVisible = true,
				TranslationY = -40000,
				HorizontalOptions = LayoutOptions.End,
				Title = Models.lang._trType,
				ItemDisplayBinding = new Binding("Tran_Type"),
				BackgroundColor = Color.White
			};
			pickOfType.SelectedIndexChanged += pickOfType_SelectedIndexChanged;

			MBack = new Image
			{
				Source = "MBack.png",
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Start,
				WidthRequest = 25
			};

			BtnPkrCUR = new MyButton
			{
				BorderColor = Color.White,
				HorizontalOptions = LayoutOptions.Start,
				Padding = new Thickness(0),
				HeightRequest = 20,
				CornerRadius = 10,
				BackgroundColor = Color.White,
				TextColor = Color.Black
			};
			BtnPkrCUR.Clicked += BtnPkrCUR_Clicked;

			BtnPkrType = new MyButton
			{
				BorderColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(1),
				HeightRequest = 20,
				Text = Models.lang.trType,
				CornerRadius = 10,
				BackgroundColor = Color.White,
				TextColor = Color.Black
			};
			BtnPkrType.Clicked += BtnPkrType_Clicked;

			PickOfRegion = new Picker
			{
				IsVisible = true,
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = 15,
				TitleColor = Color.Black,
				TextColor = Color.Black,
				Title = Models.lang.Region,
				HorizontalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				ItemDisplayBinding = new Binding("Name")
			};
			PickOfRegion.SetBinding(Picker.SelectedItemProperty, new Binding("RegionName", source: thispage));
			PickOfRegion.SelectedIndexChanged += PickRegion_SelectedIndexChanged;

			var regionFrame = new Frame
			{
				VerticalOptions = LayoutOptions.Center,
				HeightRequest = 40,
				CornerRadius = 10,
				Padding = new Thickness(0),
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Content = PickOfRegion
			};

			var headerGrid = new Grid
			{
				Margin = new Thickness(5, 2, 5, 2),
				Padding = new Thickness(0),
				HorizontalOptions = LayoutOptions.Center,
				ColumnSpacing = 2,
				BackgroundColor = blue
			};
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) });
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.6, GridUnitType.Star) });
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			headerGrid.RowDefinitions.Add(new RowDefinition { Height = 40 });
			headerGrid.Children.Add(pickOfCUR);
			headerGrid.Children.Add(pickOfType);
			headerGrid.Children.Add(MBack, 0, 0);
			headerGrid.Children.Add(BtnPkrCUR, 1, 0);
			headerGrid.Children.Add(BtnPkrType, 2, 0);
			headerGrid.Children.Add(regionFrame, 3, 0);

			var headerStack = new StackLayout
			{
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = blue
			};
			headerStack.Children.Add(headerGrid);

			var headerFrame = new Frame
			{
				FlowDirection = FlowDirection.LeftToRight,
				HasShadow = false,
				BorderColor = blue,
				BackgroundColor = blue,
				CornerRadius = 2,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = 50,
				Padding = new Thickness(5, 10, 5, 3),
				Content = headerStack
			};

			var safeArea = new ContentView();
			safeArea.Effects.Add(new SafeAreaInsetEffect());
			safeArea.Content = headerFrame;

			// filter area: dates, search and currency group
			_DateFrom = new DatePickerCtrl
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				FontSize = 14,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Format = "yyyy-MM-dd",
				MinimumDate = new DateTime(2000, 1, 1),
				MaximumDate = new DateTime(2100, 12, 31)
			};
			_DateFrom.DateSelected += _DateFrom_DateSelected;

			_DateTo = new DatePickerCtrl
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				FontSize = 14,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Format = "yyyy-MM-dd",
				MinimumDate = new DateTime(2000, 1, 1),
				MaximumDate = new DateTime(2100, 12, 31)
			};
			_DateTo.DateSelected += _DateTo_DateSelected;

			var fromLabel = new Label
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.End,
				Text = Models.lang.From,
				TextColor = Color.Red,
				FontSize = 14
			};

			var toLabel = new Label
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.End,
				Text = Models.lang.To,
				TextColor = Color.Red,
				FontSize = 14
			};

			Searchbar = new SearchBar
			{
				Placeholder = Models.lang.Search,
				BackgroundColor = Color.FromHex("#EEEEEE"),
				HorizontalTextAlignment = TextAlignment.Center,
				Margin = new Thickness(0),
				TextColor = Color.Black,
				PlaceholderColor = Color.Gray,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
				FontSize = 15
			};
			Searchbar.SearchButtonPressed += Searchbar_SearchButtonPressed;
			Searchbar.Focused += Searchbar_Focused;
			Searchbar.TextChanged += SearchBar_TextChanged;

			currGroup = new Label
			{
				VerticalOptions = LayoutOptions.Center,
				FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
				TextColor = Color.FromHex("#BE4B47"),
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};

			back = new Image
			{
				Source = "Back.png",
				HorizontalOptions = LayoutOptions.Center
			};

			forward = new Image
			{
				Source = "Forward.png",
				HorizontalOptions = LayoutOptions.End
			};

			var groupGrid = new Grid();
			groupGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			groupGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			groupGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			groupGrid.Children.Add(currGroup, 2, 0);
			groupGrid.Children.Add(back, 0, 0);
			groupGrid.Children.Add(forward, 1, 0);

			currentBal = new Label
			{
				IsVisible = false,
				FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
				HorizontalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};

			var filterGrid = new Grid
			{
				ColumnSpacing = 0,
				RowSpacing = 0,
				Margin = new Thickness(0)
			};
			filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			filterGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			filterGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			filterGrid.RowDefinitions.Add(new RowDefinition { Height = 25 });
			filterGrid.Children.Add(_DateFrom, 1, 0);
			filterGrid.Children.Add(_DateTo, 1, 1);
			filterGrid.Children.Add(fromLabel, 2, 0);
			filterGrid.Children.Add(toLabel, 2, 1);
			filterGrid.Children.Add(Searchbar, 0, 0);
			filterGrid.Children.Add(groupGrid, 0, 1);
			filterGrid.Children.Add(currentBal, 0, 2);
			Grid.SetColumnSpan(currentBal, 3);

			var filterStack = new StackLayout
			{
				Margin = new Thickness(0),
				Padding = new Thickness(10, 0, 10, 0),
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			filterStack.Children.Add(filterGrid);

			// column headers with sort icons
			lbl1 = new Label { Text = Models.lang.Date, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.White, VerticalOptions = LayoutOptions.Center };
			Datesort = new StackLayout { HorizontalOptions = LayoutOptions.EndAndExpand, Orientation = StackOrientation.Horizontal, Spacing = 5 };
			Datesort.Children.Add(new Image
			{
				HorizontalOptions = LayoutOptions.Center,
				Source = new FontImageSource { Glyph = "\uF0DC", Color = Color.White, FontFamily = "FA-S", Size = 20 }
			});
			Datesort.Children.Add(lbl1);

			lbl2 = new Label { Text = Models.lang.Name, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.White, VerticalOptions = LayoutOptions.Center };
			Nsort = new StackLayout { HorizontalOptions = LayoutOptions.Center, Orientation = StackOrientation.Horizontal, Spacing = 5 };
			Nsort.Children.Add(new Image
			{
				HorizontalOptions = LayoutOptions.Center,
				Source = new FontImageSource { Glyph = "\uF0DC", Color = Color.White, FontFamily = "FA-S", Size = 20 }
			});
			Nsort.Children.Add(lbl2);

			lbl3 = new Label { Text = Models.lang.Debit, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.White, VerticalOptions = LayoutOptions.Center };
			Dsort = new StackLayout { HorizontalOptions = LayoutOptions.Center, Orientation = StackOrientation.Horizontal, Spacing = 5 };
			Dsort.Children.Add(new Image
			{
				HorizontalOptions = LayoutOptions.Center,
				Source = new FontImageSource { Glyph = "\uF0DC", Color = Color.White, FontFamily = "FA-S", Size = 20 }
			});
			Dsort.Children.Add(lbl3);

			lbl4 = new Label { Text = Models.lang.Credit, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.White, VerticalOptions = LayoutOptions.Center };
			Csort = new StackLayout { HorizontalOptions = LayoutOptions.Center, Orientation = StackOrientation.Horizontal, Spacing = 5 };
			Csort.Children.Add(new Image
			{
				HorizontalOptions = LayoutOptions.Center,
				Source = new FontImageSource { Glyph = "\uF0DC", Color = Color.White, FontFamily = "FA-S", Size = 20 }
			});
			Csort.Children.Add(lbl4);

			lbl5 = new Label
			{
				Text = Models.lang.Details,
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.White,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};

			var titleGrid = new Grid
			{
				ColumnSpacing = 2,
				BackgroundColor = blue,
				Margin = new Thickness(0)
			};
			titleGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			for (int col = 0; col < 5; col++)
				titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			titleGrid.Children.Add(Datesort, 4, 0);
			titleGrid.Children.Add(Nsort, 3, 0);
			titleGrid.Children.Add(Dsort, 2, 0);
			titleGrid.Children.Add(Csort, 1, 0);
			titleGrid.Children.Add(lbl5, 0, 0);

			_newTran = new Frame
			{
				BorderColor = blue,
				CornerRadius = 2,
				Padding = new Thickness(0),
				Margin = new Thickness(10, 0, 10, 0),
				MinimumHeightRequest = 35,
				Content = titleGrid
			};

			_isBusy = new ActivityIndicator
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};

			// totals shown under the list
			lblt = new Label { Text = Models.lang.Total, TextColor = Color.Green, HorizontalOptions = LayoutOptions.EndAndExpand };
			FDebit = new Label { HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center };
			FCredit = new Label { HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center };
			FTotal = new Label
			{
				WidthRequest = 100,
				FlowDirection = GetDirection._GetDirectionD,
				HorizontalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Center
			};
			lbldeff = new Label { Text = Models.lang.deff, TextColor = Color.Green, HorizontalOptions = LayoutOptions.EndAndExpand };
			Ttype = new Label { HorizontalOptions = LayoutOptions.EndAndExpand };

			FooterTotal = new Grid
			{
				IsVisible = false,
				FlowDirection = GetDirection._GetDirection,
				Margin = new Thickness(0),
				VerticalOptions = LayoutOptions.End,
				HorizontalOptions = LayoutOptions.Fill,
				BackgroundColor = Color.FromHex("#FFFCBA")
			};
			FooterTotal.Children.Add(lblt, 4, 0);
			FooterTotal.Children.Add(FDebit, 2, 0);
			FooterTotal.Children.Add(FCredit, 1, 0);
			FooterTotal.Children.Add(FTotal, 1, 1);
			FooterTotal.Children.Add(lbldeff, 4, 1);
			FooterTotal.Children.Add(Ttype, 0, 1);

			list = new ListView(ListViewCachingStrategy.RecycleElement)
			{
				HasUnevenRows = true,
				RowHeight = -1,
				Margin = new Thickness(10, 0, 10, 0),
				ItemTemplate = new DataTemplate(LoadListItemTemplate),
				Footer = FooterTotal
			};
			list.ItemSelected += list_ItemSelected;

			// bottom bar: export and current balance
			_pdf = new Image
			{
				Margin = new Thickness(5, 0, 10, 0),
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				BackgroundColor = Color.White,
				Source = new FontImageSource { Glyph = "\uF1C1", Color = Color.Red, FontFamily = "FA-S", Size = 25 }
			};

			ExcelFile = new Image
			{
				HorizontalOptions = LayoutOptions.Center,
				BackgroundColor = Color.White,
				Source = new FontImageSource { Glyph = "\uF1C3", Color = Color.FromHex("#1D6F42"), FontFamily = "FA-S", Size = 25 }
			};

			CurrType = new Label
			{
				LineBreakMode = LineBreakMode.TailTruncation,
				HorizontalOptions = LayoutOptions.End,
				FontSize = 16,
				TextColor = Color.White
			};

			Amnt = new Label
			{
				FlowDirection = GetDirection._GetDirectionD,
				HorizontalOptions = LayoutOptions.Start,
				FontSize = 16,
				TextColor = Color.White
			};

			DescAmnt = new Label
			{
				HorizontalOptions = LayoutOptions.Start,
				FontSize = 16,
				TextColor = Color.White
			};

			Current = new Label
			{
				Text = Models.lang.Current,
				HorizontalOptions = LayoutOptions.End,
				FontSize = 16,
				TextColor = Color.White
			};

			_footer = new Grid
			{
				BackgroundColor = blue,
				ColumnSpacing = 5,
				Padding = new Thickness(5, 5, 5, 15),
				MinimumHeightRequest = 40
			};
			_footer.RowDefinitions.Add(new RowDefinition { Height = 30 });
			_footer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			_footer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			_footer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) });
			_footer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			_footer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			_footer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			_footer.Children.Add(_pdf, 0, 0);
			_footer.Children.Add(ExcelFile, 1, 0);
			_footer.Children.Add(CurrType, 2, 0);
			_footer.Children.Add(Amnt, 3, 0);
			_footer.Children.Add(DescAmnt, 4, 0);
			_footer.Children.Add(Current, 5, 0);

			var body = new StackLayout { FlowDirection = GetDirection._GetDirection };
			body.Children.Add(filterStack);
			body.Children.Add(_newTran);
			body.Children.Add(_isBusy);
			body.Children.Add(list);
			body.Children.Add(_footer);

			var root = new StackLayout();
			CompressedLayout.SetIsHeadless(root, true);
			root.Children.Add(safeArea);
			root.Children.Add(body);

			Content = root;
		}

		/// <summary>
		/// Called by the DataTemplate each time the list needs a new cell; with RecycleElement,
		/// cells are reused and only their binding context changes.
		/// </summary>
		object LoadListItemTemplate()
		{
			return new TransactionTemplate().LoadDataTemplate();
		}

        /// <summary>
        /// Builds one list row with five equal columns holding Note, Credit, Debit, User.Name and
        /// TranDate in that order, so each value sits under its header in the title grid;
        /// reordering one requires reordering the other.
        /// </summary>
        private sealed class TransactionTemplate
        {
            internal object LoadDataTemplate()
            {
                var grid = new Grid { ColumnSpacing = 2 };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var noteLabel = new Label
                {
                    TextColor = Color.Black,
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                noteLabel.SetBinding(Label.TextProperty, new Binding("Note"));
                grid.Children.Add(noteLabel, 0, 0);

                var creditLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    TextColor = Color.Green
                };
                // Amounts and dates use the app-wide App.AmtFormat and App.TimeFormat strings, so
                // every row formats alike.
                creditLabel.SetBinding(Label.TextProperty, new Binding("Credit", stringFormat: App.AmtFormat));
                grid.Children.Add(creditLabel, 1, 0);

                var debitLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    TextColor = Color.Red
                };
                debitLabel.SetBinding(Label.TextProperty, new Binding("Debit", stringFormat: App.AmtFormat));
                grid.Children.Add(debitLabel, 2, 0);

                var userLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    TextColor = Color.Black
                };
                userLabel.SetBinding(Label.TextProperty, new Binding("User.Name"));
                grid.Children.Add(userLabel, 3, 0);

                var dateLabel = new Label
                {
                    TextColor = Color.Black,
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.End
                };
                dateLabel.SetBinding(Label.TextProperty, new Binding("TranDate", stringFormat: App.TimeFormat));
                grid.Children.Add(dateLabel, 4, 0);

                return new ViewCell { View = grid };
            }
        }
	}
}
