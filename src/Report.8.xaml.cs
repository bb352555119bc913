using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SmartAccount.Behavior;
using SmartAccount.Call;
using SmartAccount.CustomControls;
using SmartAccount.Models;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SmartAccount.GridFuctions;

namespace SmartAccount
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Report : ContentPage
	{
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

		public Report()
		{
			InitializeComponent();

			// "1" is the region id used when none has been saved yet.
			string regionName = Preferences.Get("Region", "1");

			var db = new SQLiteConnection(Comman._DBPath);
			try
			{
				string SqlStr = DbSelects.RegionDb(regionName);

				string sqlquery = SqlStr;
				pickOfCUR.ItemsSource = db.Query<Region>(sqlquery, db);

				int count = pickOfCUR.Items.Count;
				if (count > 0)
				{
					foreach (var item in pickOfCUR.ItemsSource)
					{
						// Ids are compared as strings, so the saved preference string must match
						// the id's text form.
						string db_region = (((Region)item).id).ToString();
						if (db_region == regionName)
						{
							pickOfCUR.SelectedItem = pickOfCUR.ItemsSource.OfType<Region>().FirstOrDefault(m => m.id == db_region);
						}
					}
				}
				else
				{
					pickOfCUR.SelectedIndex = 0;
				}
			}
			catch (Exception E)
			{
				DisplayAlert("Error", E.Message.ToString(), "ok");
			}
			
			ArrayList AC = new ArrayList();
			ArrayList AD = new ArrayList();

			AC = (ArrayList)dict.TransType1();
			AD = (ArrayList)dict.TransType2();

			var TType1 = new Trans_Type();
			TType1.Tran_Type = lang._All;
			// An "All" entry is put at index 0 of both lists, so SelectedIndex 0 means no type
			// filter.
			AD.Insert(0, TType1);
			AC.Insert(0, TType1);
			pickOfType.ItemsSource = AC;
			pickOfType.SelectedIndex = 0;


			PickOfRegion.SelectedIndex = 0;

			_DateFrom.MinimumDate = Comman.FromMinimumRangeDate;
			_DateTo.MaximumDate = Comman.ToMaximumRangeDate;

			_DateTo.Date = Comman.ServerDate;

			currGroup.Text = (pickOfCUR.SelectedItem as Region).CurGroup;
		}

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
				Title = lang._chCur,
				ItemDisplayBinding = new Binding("CurName"),
				BackgroundColor = Color.White
			};
			pickOfCUR.SelectedIndexChanged += pickOfCUR_SelectedIndexChanged;

			pickOfType = new Picker
			{
				IsVisible = true,
				TranslationY = -40000,
				HorizontalOptions = LayoutOptions.End,
				Title = lang._trType,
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
				Text = lang.trType,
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
				Title = lang.Region,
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
				Text = lang.From,
				TextColor = Color.Red,
				FontSize = 14
			};

			var toLabel = new Label
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.End,
				Text = lang.To,
				TextColor = Color.Red,
				FontSize = 14
			};

			Searchbar = new SearchBar
			{
				Placeholder = lang.Search,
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
			lbl1 = new Label { Text = lang.Date, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.White, VerticalOptions = LayoutOptions.Center };
			Datesort = new StackLayout { HorizontalOptions = LayoutOptions.EndAndExpand, Orientation = StackOrientation.Horizontal, Spacing = 5 };
			Datesort.Children.Add(new Image
			{
				HorizontalOptions = LayoutOptions.Center,
				Source = new FontImageSource { Glyph = "\uF0DC", Color = Color.White, FontFamily = "FA-S", Size = 20 }
			});
			Datesort.Children.Add(lbl1);

			lbl2 = new Label { Text = lang.Name, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.White, VerticalOptions = LayoutOptions.Center };
			Nsort = new StackLayout { HorizontalOptions = LayoutOptions.Center, Orientation = StackOrientation.Horizontal, Spacing = 5 };
			Nsort.Children.Add(new Image
			{
				HorizontalOptions = LayoutOptions.Center,
				Source = new FontImageSource { Glyph = "\uF0DC", Color = Color.White, FontFamily = "FA-S", Size = 20 }
			});
			Nsort.Children.Add(lbl2);

			lbl3 = new Label { Text = lang.Debit, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.White, VerticalOptions = LayoutOptions.Center };
			Dsort = new StackLayout { HorizontalOptions = LayoutOptions.Center, Orientation = StackOrientation.Horizontal, Spacing = 5 };
			Dsort.Children.Add(new Image
			{
				HorizontalOptions = LayoutOptions.Center,
				Source = new FontImageSource { Glyph = "\uF0DC", Color = Color.White, FontFamily = "FA-S", Size = 20 }
			});
			Dsort.Children.Add(lbl3);

			lbl4 = new Label { Text = lang.Credit, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.White, VerticalOptions = LayoutOptions.Center };
			Csort = new StackLayout { HorizontalOptions = LayoutOptions.Center, Orientation = StackOrientation.Horizontal, Spacing = 5 };
			Csort.Children.Add(new Image
			{
				HorizontalOptions = LayoutOptions.Center,
				Source = new FontImageSource { Glyph = "\uF0DC", Color = Color.White, FontFamily = "FA-S", Size = 20 }
			});
			Csort.Children.Add(lbl4);

			lbl5 = new Label
			{
				Text = lang.Details,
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
			lblt = new Label { Text = lang.Total, TextColor = Color.Green, HorizontalOptions = LayoutOptions.EndAndExpand };
			FDebit = new Label { HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center };
			FCredit = new Label { HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center };
			FTotal = new Label
			{
				WidthRequest = 100,
				FlowDirection = GetDirection._GetDirectionD,
				HorizontalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Center
			};
			lbldeff = new Label { Text = lang.deff, TextColor = Color.Green, HorizontalOptions = LayoutOptions.EndAndExpand };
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
				Text = lang.Current,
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

		private void _DateFrom_DateSelected(object sender, DateChangedEventArgs e)
		{
			var now = Comman.ServerDate;
			var daysToAdd = (pickOfCUR.SelectedItem as Region).ClsPeriod;

			// A range is closed by the region's ClsPeriod. If From plus ClsPeriod days is already
			// before today, To is pinned to that day, otherwise To follows the server date.
			// Example: From 1 Jan, ClsPeriod 30, today 20 Mar gives To 31 Jan 23:59.
			if (now.Date > (_DateFrom.Date).AddDays(daysToAdd))
			{
				_DateTo.Date = (_DateFrom.Date).AddDays(daysToAdd);
				// To is moved to 23:59 so the whole last day falls inside the range.
				_DateTo.Date = (_DateTo.Date.Date.AddHours(23).AddMinutes(59));
				// Capping MaximumDate keeps the user from picking a To date past the closed
				// window.
				_DateTo.MaximumDate = _DateTo.Date;
			}
			else
			{
				_DateTo.Date = Comman.ServerDate;
			}

			// Any filter change hides the old results and totals so they are never shown against
			// new filters.
			list.IsVisible = false;
			_footer.IsVisible = false;
			_isBusy.IsVisible = false;
		}


		private void _DateTo_DateSelected(object sender, DateChangedEventArgs e)
		{
			var now = Comman.ServerDate;
			var daysToAdd = (pickOfCUR.SelectedItem as Region).ClsPeriod;

			if (now.Date > (_DateFrom.Date).AddDays(daysToAdd))
			{
				// Inside a closed window, To is only pulled back when it overshoots, so a shorter
				// range the user chose is kept.
				if (_DateTo.Date > (_DateFrom.Date).AddDays(daysToAdd))
				{
					_DateTo.Date = (_DateFrom.Date).AddDays(daysToAdd);
					_DateTo.Date = (_DateTo.Date.Date.AddHours(23).AddMinutes(59));
					_DateTo.MaximumDate = _DateTo.Date;
				}
			}
			else
			{
				// In an open window, To may not pass today; a later date is set back to today at
				// 23:59.
				if (_DateTo.Date > now.Date)
				{
					_DateTo.Date = (now.Date.AddHours(23).AddMinutes(59));
				}
			}

			list.IsVisible = false;
			_footer.IsVisible = false;
			_isBusy.IsVisible = false;
		}

		async void BtnPkrCUR_Clicked(object sender, EventArgs e)
		{
			pickOfCUR.Focus();
		}

		async void BtnPkrType_Clicked(object sender, EventArgs e)
		{
			pickOfType.Focus();
		}


		private async void pickOfCUR_SelectedIndexChanged(object sender, EventArgs e)
		{
			currGroup.Text = (pickOfCUR.SelectedItem as Region).CurGroup;

			var now = Comman.ServerDate;
			var daysToAdd = (pickOfCUR.SelectedItem as Region).ClsPeriod;

			// Same window rule as a From change, applied with the newly chosen region's ClsPeriod.
			if (now.Date > (_DateFrom.Date).AddDays(daysToAdd))
			{
				_DateTo.Date = (_DateFrom.Date).AddDays(daysToAdd);
				_DateTo.Date = (_DateTo.Date.Date.AddHours(23).AddMinutes(59));
			}
			else
			{
				_DateTo.Date = Comman.ServerDate;
			}

			list.IsVisible = false;
			_footer.IsVisible = false;
			_isBusy.IsVisible = false;
		}


		private async void pickOfType_SelectedIndexChanged(object sender, EventArgs e)
		{
			list.IsVisible = false;
			_footer.IsVisible = false;
			_isBusy.IsVisible = false;
		}

		async private void Backbtn_Clicked(object sender, EventArgs e)
		{
			Acc.ClearCache();
			Current.IsVisible = false;


			if (Current.IsVisible == false)
			{
				Current.Text = "";
			} 
		}

		private async void Searchbar_SearchButtonPressed(object sender, EventArgs e)
		{
			var PTrList = new List<AccountDataBase.Services.PT_account_transactions>();
			LoadPTtransactions(ref PTrList);

			listPtTransaction.ItemsSource = PTrList;
		}

		// losd منطقة نقدية
		void FillPickerRegion()
		{
			string regionName = Preferences.Get("Region", "1");

			// Result blocks the calling thread until the query finishes on the worker thread.
			var query = Task.Run(() => Comman.AppDbConn.Table<Region>().ToListAsync()).Result;

			pickOfCUR.ItemsSource = query;

			var now = Comman.ServerDate;
			var daysToAdd = (pickOfCUR.SelectedItem as Region).ClsPeriod;
			if (now.Date > (now.Date).AddDays(daysToAdd))
			{
				_DateFrom.Date = (now.Date).AddDays(daysToAdd);
				_DateTo.Date = (_DateFrom.Date).AddDays(daysToAdd);
				_DateTo.Date = (_DateTo.Date.Date.AddHours(23).AddMinutes(59));
			}

			foreach (var region in pickOfCUR.ItemsSource)
			{
				string RName = (((Region)region).id).ToString();
				if (RName == regionName)
				{
					pickOfCUR.SelectedItem = pickOfCUR.ItemsSource.OfType<Region>().FirstOrDefault(m => m.id == RName);
				}
			}
		}


		private async void PickRegion_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The choice is stored under "Region" so later loads and searches read the same id.
			Preferences.Set("Region", (PickOfRegion.SelectedItem as Region).id);
			list.IsVisible = false;
			var its = list.ItemsSource as IList<Transaction_report>;

			if (its != null)
			{
				its.Clear();
			}


			var result = Search_and_load2();
			// When the load does not return 1, the region nearest the fixed point is selected
			// instead.
			if (result != 1)
			{
				// loading the priority -> find the country Target
				double lat = 23.69781, lon = 53.85604;
				Region adjacentTarget = await FindClosestRegion(lat, lon);
				PickOfRegion.SelectedItem = adjacentTarget;
			}

			searchFocus();
		}

		async Task<Region> FindClosestRegion(double lat, double lon)
		{
			// Starting at MaxValue lets the first region always win the first comparison; an empty
			// source returns a new blank Region.
			double distance = double.MaxValue;
			Region closesetRegion = new Region();

			foreach (var region in PickOfRegion.ItemsSource)
			{
				// A region with no coordinates is treated as sitting at 100,100, which ranks it
				// far away without skipping it.
				double dlat = lat - ((region as Region).lat ?? 100);
				double dlon = lon - ((region as Region).lon ?? 100);
				// Plain distance in degrees, used only to rank regions against each other.
				// Example: offsets of 3 and 4 degrees give 5.
				double c = Math.Sqrt(dlat * dlat + dlon * dlon);
				if (c < distance)
				{
					distance = c;
					closesetRegion = region as Region;
				}
			}
			return closesetRegion;
		}

		async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Stopping and restarting the timer on each keystroke delays the search until typing
			// pauses.
			timer.Stop();
			timer.Start();
		}

		// بعع ذلك مباشرة يتأكد متغير الفترة التي انتظرها
		private async void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			try
			{
				// The timer is stopped first so one pause triggers exactly one search.
				timer.Stop();

				// Empty search text reloads the full list rather than running a filtered query.
				if (Searchbar.Text == "")
				{
					LoadRPtransactions();
				}
				else
				{
					var regionName = Preferences.Get("Region", "1");
					var FM = _DateFrom.Date.ToString();
					var TO = _DateTo.Date.ToString();
					string filter = Searchbar.Text;

					list.ItemsSource = Task.Run(() => AccountDataBase.Services.PrRp_Transactions._SearchCurTransactions(Comman.AppDbConn,
					   (pickOfCUR.SelectedItem as Region).id,
					   filter)).Result;
				}

			}
			catch (Exception E)
			{
				DisplayAlert("Errorr", E.Message.ToString(), "Ok");
			}

		}


		// تطبيق عملية البحث وتحميل حسب كل منطقة
		private void pickOfRegion_SelectedIndexChanged(object sender, EventArgs e)
		{
			var result = Search_and_load2();
			searchFocus();
		}



		async void searchFocus()
		{
			ShowFters();
			list.IsVisible = false;
			Searchbar.IsVisible = false;
			Searchbar.Text = "";
			Searchbar.Focus();
			Searchbar.IsVisible = true;

			if (Current.IsVisible == true)
			{
				currentBal.IsVisible = true;
			}
			_isBusy.IsVisible = false;
			_footer.IsVisible = false;
		}

		public string regionName { get; set; }


		async void n_Clicked(object sender, EventArgs e)
		{
			_DateFrom.IsVisible = false;
			_DateTo.IsVisible = false;
			_newTran.IsVisible = false;

			var BtnSrch = sender as Label;
			if (BtnSrch.Text == lang.All)
			{

			}
			else
			{
				// Server fetch covers the last 90 days, formatted as yyyy-MM-dd for the call.
				var minDate = DateTime.Now.AddDays(-90).Date.Date.ToString("yyyy-MM-dd");

				if (Comman.sync == "2")
				{
					var rslt = await API.GetRP_Transactions((pickOfCUR.SelectedItem as Region).id, Comman.Country._Cid, minDate);
					// When the call does not return 1, the user is told how many local
					// transactions exist since minDate.
					if (rslt != 1)
					{
						var accountList = await App.Database.GetRPtransactions((pickOfCUR.SelectedItem as Region).id);

						await DisplayAlert("", lang.msg21 + lang.msg20 + accountList.Count + lang.msg22 + minDate + lang.msg23, lang.ok);
					}
				}
			}
			// The date pickers and header were hidden during the fetch and are shown again on
			// every path.
			_DateFrom.IsVisible = true;
			_DateTo.IsVisible = true;
			_newTran.IsVisible = true;
		}


		void getDates()
		{
			var result = Search_and_load2();
			if (result != 1)
			{
				btnFilter.Source = "FltrOFF.png";
				searchFocus();

				_footer.IsVisible = false;
				_isBusy.IsVisible = false;
			}
		}
		async void md_Clicked(object sender, EventArgs e)
		{
			getDates();
		}

		// sorg button click
		private void Ns_Clicked(object sender, EventArgs e)
		{
			// Sorting is skipped when the list is empty or not a Transaction_report list.
			int count;
			var its = list.ItemsSource as IList<Transaction_report>;
			if (its != null)
			{
				count = its.Count;
				if (count == 0)
					return;
			}
			else
			{
				return;
			}

			LoadListdataSort("Date");
		}
		private void cs_Clicked(object sender, EventArgs e)
		{
			int count;
			var its = list.ItemsSource as IList<Transaction_report>;
			if (its != null)
			{
				count = its.Count;
				if (count == 0)
					return;
			}

			LoadListdataSort("Hqty");
		}
		private void Ds_Clicked(object sender, EventArgs e)
		{
			int count;
			var its = list.ItemsSource as IList<Transaction_report>;
			if (its != null)
			{
				count = its.Count;
				if (count == 0)
					return;
			}
			else
				return;
			LoadListdataSort("Odate");
		}
		private void cDatesort_Clicked(object sender, EventArgs e)
		{
			int count;
			var its = list.ItemsSource as IList<Transaction_report>;
			if (its != null)
			{
				count = its.Count;
				if (count == 0)
					return;
			}
			else
				return;
			LoadListdataSort("Tdate");
		}

		AccountDataBase.Services.Currency CurrSql()
		{
			int curr = (pickOfCUR.SelectedItem as Region)._regionCurid;
			// Result blocks until the currency lookup completes.
			var CurrDbResult = Task.Run(() => AccountDataBase.Services.Currency._Get(Comman.AppDbConn, curr)).Result;
			return CurrDbResult;
		}
	}

}
