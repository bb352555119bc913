using AccountingController.Service;
using AccountingController.Service.SyncCalls;
using AccountingModel.Model;
using AccountingModel.Model.MoneyTranController;
using Java.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.CurrentActivity;
using Plugin.Settings;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SmartAccount.Behavior;
using SmartAccount.Call;
using SmartAccount.Call.SearchCall;
using SmartAccount.CustomControls;
using SmartAccount.LocalOnjects.FilterSelectObject;
using SmartAccount.Models;
using SmartAccount.NewPage;
using SmartAccount.NewPage.Accounting;
using SmartAccount.ViewSet.langViewSet;
using SmartAccount.ViewSet.summaryViewSet;
using SmartAccount.Views.FilterTransactionSearch;
using SmartAccount.Views.langViews;
using Spire.Xls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAccount
{
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TotalReport : ContentPage
    {
        SyncListPosApi api = new SyncListPosApi();
        SyncSalesPosApi apiS = new SyncSalesPosApi();
        SyncSaleInvoice apiInvoice = new SyncSaleInvoice();
        SyncPurchasInvoice apiPI = new SyncPurchasInvoice();
        int _type = 0;
        string _source = "";
        string _databaseLocation = string.Empty;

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

        #region بجست و خیز صفحات بین هم
        public TotalReport(int Type, string source)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _source = source;
            _type = Type;
            pickOfCUR.IsVisible = false;
        }

        #endregion

        #region Page layout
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
                Title = lang._chCur,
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
                Title = lang.Region,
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
                Placeholder = lang.Search,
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
                Text = lang.Name,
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
                Text = lang.Bal,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Bsort.Children.Add(lbl2);
            sortGrid.Children.Add(Bsort, 1, 0);

            lbl3 = new Label
            {
                Text = lang.Payment,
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
            list.ItemTemplate = new DataTemplate(new ListItemTemplate { root = this }.LoadDataTemplate);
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
            bodyStack.Children.Add(_footer);

            var pageStack = new StackLayout();
            pageStack.Children.Add(safeArea);
            pageStack.Children.Add(bodyStack);
            Content = pageStack;
        }
        #endregion

        #region Refresh Item on list by Swipe or Scroll Down
        private async void ON_Refreshing(object sender, EventArgs e)
        {
            Refresh();
        }
        #endregion

        private async Task SetList(string searchStr, string searchField)
        {
            if (CrossSettings.Current.Contains("gCoderegion"))
                searchStr = searchStr + " and RegionCode = " + CrossSettings.Current.GetValueOrDefault("gCoderegion", 0);
            if (_source == "SalesInvoice" || _source == "PurchaseInvoice" || _source == "TotalReport")
            {
                BoxTranDB httpAPI = new BoxTranDB();

                HttpClient webClient = new AHttpClient("countTram");
                HttpContent stringContent = new StringContent(JsonConvert.SerializeObject(new MRequest<string> { SearchText = searchStr, OrderBy = searchField + " desc" }));
                var rslt = webClient.PostAsync(CrossSettings.Current.GetValueOrDefault("apiurl", "") + "/api/CallBack/GetSearchText", stringContent).Result;
                string note = rslt.Content.ReadAsStringAsync().Result;

                TranListModel pageModel = httpAPI.GetList("SearchcountTram", "", 1, (List<BoxTran>)JsonConvert.DeserializeObject(note, (typeof(List<BoxTran>))));
                _isBusy.IsVisible = false;

                if (list.IsRefreshing)
                    list.IsRefreshing = false;
                string _dep = pageModel.ResultValue == 0 ? "" : CrossSettings.Current.GetValueOrDefault("staffname", "") + "  " + CrossSettings.Current.GetValueOrDefault("Staffnick", "");
                int c = Convert.ToInt32(pageModel.Model);
                if (_type == (int)InvoiceType.Sale)
                {
                    router.Disable = false;
                    routeFactor.Disable = false;
                }
                else if (_type == (int)InvoiceType.Purchase)
                {
                    router.Disable = false;
                    routeFactor.Disable = false;
                }
                else if (_type == (int)InvoiceType.TotalReport)
                {
                    if (!string.IsNullOrEmpty(_dep))
                    {
                        order.Disable = false;
                        Nsort.IsVisible = true;
                        BsoftF.IsVisible = true;
                        ChngeSort(loadInfo.sortMod);
                    }
                }
                if (c == 0)
                {
                    var anvigation = new NavigationPage(new FilterTransaction("ListAccounting",false)) { BarBackgroundColor = Color.FromHex("#0076CE"), BarTextColor = Color.White };
                    CurrentApp.PushAsync(anvigation);
                    _footer.IsVisible = false;
                }
                else
                {
                    list.ItemsSource = ((MResponse<List<BoxTran>>)pageModel).Model.OrderByDescending(x => x.CreatedOn).ToList();
                    _footer.IsVisible = false;

                    list.ScrollTo(((MResponse<List<BoxTran>>)pageModel).Model.OrderByDescending(x => x.CreatedOn).FirstOrDefault(), ScrollToPosition.End, true);
                }
            }
          
        }

       
        #region اتصال لیست به دیتابیس و ریلود لیست
        //set new source for listview using dadabase
        private async void Refresh()
        {
            Question.IsVisible = true;
            Question2.IsVisible = true;
            string searchStr = "";
            #region تشخیص سرج بار پر یا خالی 
            if (Searchbar.Text != null)
                searchStr = Searchbar.Text.Replace(" ", "%");
            #endregion
            if (_type == (int)InvoiceType.Sale)
            {
                CrossSettings.Current.AddOrUpdateValue("SaleOrPurchase", (int)InvoiceType.Sale);
            }
            else if (_type == (int)InvoiceType.Purchase)
            {
                CrossSettings.Current.AddOrUpdateValue("SaleOrPurchase", (int)InvoiceType.Purchase);
            }
            else if (_type == (int)InvoiceType.TotalReport)
            {
                CrossSettings.Current.AddOrUpdateValue("SaleOrPurchase", (int)InvoiceType.TotalReport);
            }
            _databaseLocation = DatabaseFilePath;
            routeFactor.Disable = true;
            router.Disable = true;
            order.Disable = true;
            CrossSettings.Current.AddOrUpdateValue("search", 0);
            _isBusy.IsVisible = true;
            _footer.IsVisible = true;
            await SetList(searchStr, loadInfo.SearchField);
        }
        #endregion
      
       

        #region مرتب سازی لیست گزارش 
        void ChngeSort(string choice)
        {
            if (choice == "time")
            {
                lbl1.TextColor = Color.FromHex("#FFFF8D");
                lbl2.TextColor = Color.White;
                lbl3.TextColor = Color.White;

                Nsort.IsVisible = false;
                BsoftF.IsVisible = true;
                BsoftS.IsVisible = false;
                AsoftS.IsVisible = false;
                AsoftF.IsVisible = true;

                loadInfo.SearchField = "CreatedOn";
            }
            else if (choice == "number")
            {

                lbl1.TextColor = Color.White;
                lbl2.TextColor = Color.FromHex("#FFFF8D");
                lbl3.TextColor = Color.White;
                Nsort.IsVisible = true;
                BsoftF.IsVisible = false;
                BsoftS.IsVisible = false;
                AsoftF.IsVisible = false;
                AsoftS.IsVisible = true;

                loadInfo.SearchField = "FactorNumber";
                loadInfo.sortMod = "number";

            }
            else if (choice == "payment")
            {
                lbl1.TextColor = Color.White;
                lbl2.TextColor = Color.White;
                lbl3.TextColor = Color.FromHex("#FFFF8D");

                Nsort.IsVisible = false;
                BsoftF.IsVisible = false;
                BsoftS.IsVisible = true;
                AsoftS.IsVisible = false;
                AsoftF.IsVisible = true;

                loadInfo.SearchField = "Paymentkind";
                loadInfo.sortMod = "payment";


            }
            else if (choice == "back")
            {
                 lbl1.TextColor = Color.FromHex("#FFFF8D");
                 lbl2.TextColor = Color.White;
                 lbl3.TextColor = Color.White;

                 Nsort.IsVisible = true;
                 BsoftF.IsVisible = false;
                 BsoftS.IsVisible = false;
                 AsoftF.IsVisible = true;
                 AsoftS.IsVisible = false;

                 loadInfo.SearchField = "CreatedOn";
                 loadInfo.sortMod = "time";
            }
            else if (choice == "forward")
            {
                lbl1.TextColor = Color.FromHex("#FFFF8D");
                lbl2.TextColor = Color.White;
                lbl3.TextColor = Color.White;

                Nsort.IsVisible = false;
                BsoftF.IsVisible = true;
                BsoftS.IsVisible = false;
                AsoftF.IsVisible = false;
                AsoftS.IsVisible = true;

                loadInfo.SearchField = "CreatedOn";
                loadInfo.sortMod = "backTime";

            }
            else if (choice == "1")
            {
                lbl1.TextColor = Color.FromHex("#FFFF8D");
                lbl2.TextColor = Color.White;
                lbl3.TextColor = Color.White;

                Nsort.IsVisible = false;
                BsoftF.IsVisible = true;
                BsoftS.IsVisible = false;
                AsoftS.IsVisible = false;
                AsoftF.IsVisible = true;

                loadInfo.SearchField = "CreatedOn";
                loadInfo.sortMod = "time";
            }
            else if (choice == "2")
            {
                lbl1.TextColor = Color.White;
                lbl2.TextColor = Color.FromHex("#FFFF8D");
                lbl3.TextColor = Color.White;

                Nsort.IsVisible = true;
                BsoftF.IsVisible = false;
                BsoftS.IsVisible = false;
                AsoftF.IsVisible = false;
                AsoftS.IsVisible = true;
                loadInfo.sortMod = "number"; 
                loadInfo.SearchField = "FactorNumber";
            }
            else if (choice == "3")
            {
                lbl1.TextColor = Color.White;
                lbl2.TextColor = Color.White;
                lbl3.TextColor = Color.FromHex("#FFFF8D");

                Nsort.IsVisible = false;
                BsoftF.IsVisible = false;
                BsoftS.IsVisible = true;
                AsoftS.IsVisible = false;
                AsoftF.IsVisible = true;
                loadInfo.sortMod = "payment";
                loadInfo.SearchField = "Paymentkind";

            }
        }
        #endregion
        #region بازگشت به صفحه لاجین
        private void Logout_Clicked(object sender, EventArgs e)
        {
            CrossSettings.Current.AddOrUpdateValue("Logedin", 0);
            CrossSettings.Current.AddOrUpdateValue("Access", false);
            var currentPage = new MainPage() { BackgroundColor = Color.White };
            Application.Current.MainPage = currentPage;

        }

        #endregion
        #region دسترسی به صفحات گزارش و فاکتور و پرینت
        async void RouteFactor_Clicked(object sender, EventArgs e)
        {
           
            if (list.SelectedItem != null)
            {
                BoxTran sl = (BoxTran)list.SelectedItem;
                PageAccount pageViewSet = new PageAccount("Lanscape", null, null);
                PopupNavigation.Instance.PushAsync(pageViewSet);
                 BoxTranDB boxTran = new BoxTranDB();
                int save = await boxTran.SaveItem(sl);
                HttpClient webClient = new AHttpClient("printFactor");
                HttpContent stringContent = new StringContent(JsonConvert.SerializeObject(new MRequest<int> { Code = sl.BTranId }));
                var rslt = webClient.PostAsync(CrossSettings.Current.GetValueOrDefault("apiurl", "") + "/api/CallBack/GetTranListItem", stringContent).Result;
                string note = rslt.Content.ReadAsStringAsync().Result;

                TranDetailListModel model = boxTran.GetListItem((List<BoxTranItem>)JsonConvert.DeserializeObject(note, (typeof(List<BoxTranItem>))), null);
                PopupNavigation.Instance.PopAsync();
                var anvigation = new NavigationPage(new Print(_type,list.SelectedItem,model)) { BarBackgroundColor = Color.FromHex("#0076CE"), BarTextColor = Color.White };
                Application.Current.MainPage = anvigation;
            }
            else
            {
                Question.IsVisible = false;
                Question2.IsVisible = true;
            }

        }

        async void Print_Clicked(object sender, EventArgs e)
        {
            _isBusy.IsVisible = true;
            Task<List<BoxTran>> _source;
            TranListModel _lstDB;
            BoxTranDB httpAPI = new BoxTranDB();
            string searchStr = "";
            #region download from API
            HttpClient webClient = new AHttpClient("SearchPageGetAllLazyLoad");
            HttpContent stringContent = new StringContent(JsonConvert.SerializeObject(new MRequest<string> { SearchText = searchStr, OrderBy = loadInfo.SearchField + " " + loadInfo.direction}));
            var rslt = webClient.PostAsync(CrossSettings.Current.GetValueOrDefault("apiurl", "") + "/api/CallBack/GetSearchText", stringContent).Result;
            string note = rslt.Content.ReadAsStringAsync().Result;
            List<BoxTran> result = (List<BoxTran>)JsonConvert.DeserializeObject(note, (typeof(List<BoxTran>)));
            _source = Task.Run(() => result);
            HttpClient webClient2 = new AHttpClient("countTram");
            HttpContent stringContent2 = new StringContent(JsonConvert.SerializeObject(new MRequest<string> { SearchText = searchStr, OrderBy = "" }));
            var rslt2 = webClient2.PostAsync(CrossSettings.Current.GetValueOrDefault("apiurl", "") + "/api/CallBack/GetSearchText", stringContent2).Result;
            string note2 = rslt2.Content.ReadAsStringAsync().Result;
            _lstDB = httpAPI.GetList("SearchcountTram", "", 1, (List<BoxTran>)JsonConvert.DeserializeObject(note2, (typeof(List<BoxTran>))));
            _source.Wait();
            #endregion
            _isBusy.IsVisible = false;
            int c = Convert.ToInt32(_lstDB.Model);
            List<Print2> lst = new List<Print2>();
            if (_type == (int)InvoiceType.TotalReport)
            {
                Print2 item = new Print2();
                item.AmtOfReport = c.ToString("C0", LoadInfo.language);
                item.NumOfReport = c.ToString();
                lst.Add(item);
            }
            else if (_type == (int)InvoiceType.Sale)
            {
                Print2 item = new Print2();
                item.AmtOfReport = c.ToString("C0", LoadInfo.language);
                item.NumOfReport = c.ToString();
                lst.Add(item);
            }
            else if (_type == (int)InvoiceType.Purchase)
            {
                Print2 item = new Print2();
                item.AmtOfReport = c.ToString("C0", LoadInfo.language);
                item.NumOfReport = c.ToString();
                lst.Add(item);
            }
            ConvertToXl(((IEnumerable<BoxTran>)list.ItemsSource).ToList(), PickOfRegion.SelectedItem, lst[0]);
            
        }


        private async void Searchbar_SearchButtonPressed(object sender, EventArgs e)
        {
            Refresh();

        }
        void Searchbar_Focused(object sender, FocusEventArgs e)
        {
            pickOfCUR.IsVisible = false;
            if(_source == "TotalReport")
            {
                Nsort.IsVisible = false;
                BsoftF.IsVisible = false;
                BsoftS.IsVisible = false;
                AsoftF.IsVisible = false;
                AsoftS.IsVisible = false;
            }
          

        }
        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Searchbar.Text == "")
                CrossSettings.Current.AddOrUpdateValue("search", 0);
            else
                CrossSettings.Current.AddOrUpdateValue("search", 1);
        }

        #endregion
        #region صفحه فیلتر و انتخاب ارز
        private void BtnPkrCUR_Clicked(object sender, EventArgs e)
        {
            if (pickOfCUR.IsVisible == true)
            {
                pickOfCUR.IsVisible = false;
            }
            else
            {
                pickOfCUR.IsVisible = true;
            }

        }

        private void PickRegion_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (CrossSettings.Current.Contains("gCoderegion"))
                CrossSettings.Current.Remove("gCoderegion");
            string region = PickOfRegion.SelectedItem.ToString();
            loadInfo.loadingOnePerAccessTimeRegion = false;
            loadInfo.itemTreshold = -1;
            if (region == lang.All)
            {
                pickOfCUR.IsEnabled = true;
                pickOfCUR.TextColor = Color.Black;
                BtnPkrCUR.BackgroundColor = Color.White;
                BtnPkrCUR.TextColor = Color.Black;
                BtnPkrCUR.FontSize = 15;
                BtnPkrCUR.BorderRadius = 10;
                BtnPkrCUR.HeightRequest = 20;
                CrossSettings.Current.Remove("currName");
                CrossSettings.Current.Remove("currCode");

                using (var sqlt = new AccountingController.SqliteHelper(FileAccess.DatabaseFilePath))
                {
                    sqlt.DropTable<SMSSetting>();
                    sqlt.DropTable<BoxGroup>();
                    sqlt.DropTable<BoxGroupType>();
                }
                CrossSettings.Current.AddOrUpdateValue("gSelectName", false);
                CrossSettings.Current.Remove("parameter");
                CrossSettings.Current.Remove("gExcel");
                CrossSettings.Current.Remove("gExcelSec");
                CrossSettings.Current.Remove("gExcelRegion");
                CrossSettings.Current.Remove("gSelectedRegion");
                CrossSettings.Current.Remove("timeF");
                CrossSettings.Current.Remove("timeS");
                CrossSettings.Current.Remove("day");
                CrossSettings.Current.Remove("setmsg");
                CrossSettings.Current.Remove("countmsg:");
                CrossSettings.Current.Remove("Bphone");
                CrossSettings.Current.Remove("ptype");
                CrossSettings.Current.Remove("wrongpass");
                CrossSettings.Current.Remove("id");
                CrossSettings.Current.Remove("biosflag");
                CrossSettings.Current.Remove("count");
                CrossSettings.Current.Remove("findByName");

                CrossSettings.Current.Remove("accesses");
                CrossSettings.Current.Remove("staffname");
                CrossSettings.Current.Remove("Staffnick");

                CrossSettings.Current.Remove("idofstaffgroup");
                CrossSettings.Current.Remove("startTime");
                CrossSettings.Current.Remove("endTime");

                CrossSettings.Current.Remove("Havetimelimit");
                CrossSettings.Current.Remove("Logedin");
            }
           
           
            Refresh();
        }

        private async void pickOfCUR_SelectedIndexChanged(object sender, EventArgs e)
        {
            BoxCurrencyDB db = new BoxCurrencyDB();
            BoxCurrency currF;
            string curr = pickOfCUR.SelectedItem.ToString();
            await db.CheckCurrency(); // ایجاد ارز پیش فرض
            if (curr == lang.All)
            {
                BtnPkrCUR.BackgroundColor = Color.White;
                BtnPkrCUR.TextColor = Color.Black;
                currF = db.GetListFirst(null).Result;
            }
            else
            {
                currF = db.GetList(curr, null).Result;
            }

            pickOfCUR.IsVisible = false;
        }
        #endregion


        private void List_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as BoxTran;
        }

        private void list_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (list.SelectedItem != null)
            {
                _isBusy.IsVisible = true;
                var item = e.SelectedItem as BoxTran;
                CrossSettings.Current.AddOrUpdateValue("FactorNumber", item.FactorNumber.ToString());
                Navigation.PushAsync(new Print(_type, item, null));
                _isBusy.IsVisible = false;
            }
        }

        protected override bool OnBackButtonPressed()
        {
                CrossSettings.Current.AddOrUpdateValue("Logedin", 0);
                CrossSettings.Current.AddOrUpdateValue("Access", false);
                var currentPage = new MainPage() { BackgroundColor = Color.White };
                Application.Current.MainPage = currentPage;

            return true;
        }

    }
}
