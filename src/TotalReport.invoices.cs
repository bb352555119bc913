/*
 * Shows a list of invoice transactions (sales, purchases or a combined report) fetched from a web
 * API, and lets the user sort, search, filter by region or currency, print one invoice or export
 * the list to a spreadsheet. Refresh is the single entry point for reloading: it records the
 * invoice type and resets the search flag in the app settings, disables the action buttons and
 * then awaits SetList. SetList posts the search to the server, fills the list and re-enables the
 * buttons that suit the invoice type. ChngeSort writes the sort column into loadInfo.SearchField,
 * which the next Refresh and the export both read.
 */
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
        /// <summary>
        /// Holds the invoice type passed to the constructor; it is compared against
        /// InvoiceType.Sale, Purchase and TotalReport to choose settings values, enabled buttons
        /// and the print model.
        /// </summary>
        int _type = 0;
        /// <summary>
        /// Holds the constructor's source name; SetList loads data only when it is SalesInvoice,
        /// PurchaseInvoice or TotalReport.
        /// </summary>
        string _source = "";
        string _databaseLocation = string.Empty;


        #region بجست و خیز صفحات بین هم
        /// <summary>
        /// The navigation bar is hidden before InitializeComponent builds the XAML controls, and
        /// the currency picker starts hidden. The constructor loads no data itself.
        /// </summary>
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
        #endregion

        #region Refresh Item on list by Swipe or Scroll Down
        /// <summary>
        /// Pull-to-refresh reloads through Refresh without awaiting it; SetList turns off the
        /// list's IsRefreshing once the data has arrived.
        /// </summary>
        private async void ON_Refreshing(object sender, EventArgs e)
        {
            Refresh();
        }
        #endregion

        private async Task SetList(string searchStr, string searchField)
        {
            // Appends a region clause when a region code is stored, e.g. "ab%c" with gCoderegion 5
            // becomes "ab%c and RegionCode = 5". PickRegion_SelectedIndexChanged removes the key,
            // so after a region change no clause is added.
            if (CrossSettings.Current.Contains("gCoderegion"))
                searchStr = searchStr + " and RegionCode = " + CrossSettings.Current.GetValueOrDefault("gCoderegion", 0);
            // Any other _source makes the method return without touching the list, which leaves
            // the busy indicator that Refresh showed still visible.
            if (_source == "SalesInvoice" || _source == "PurchaseInvoice" || _source == "TotalReport")
            {
                BoxTranDB httpAPI = new BoxTranDB();

                HttpClient webClient = new AHttpClient("countTram");
                // The server sorts descending on the chosen field, e.g. "CreatedOn desc" or
                // "FactorNumber desc".
                HttpContent stringContent = new StringContent(JsonConvert.SerializeObject(new MRequest<string> { SearchText = searchStr, OrderBy = searchField + " desc" }));
                var rslt = await webClient.PostAsync(CrossSettings.Current.GetValueOrDefault("apiurl", "") + "/api/CallBack/GetSearchText", stringContent);
                string note = await rslt.Content.ReadAsStringAsync();

                // The raw JSON list goes to BoxTranDB.GetList under the key SearchcountTram. The
                // returned Model is read below both as an integer count and, through a cast to
                // MResponse<List<BoxTran>>, as the list to display.
                TranListModel pageModel = httpAPI.GetList("SearchcountTram", "", 1, (List<BoxTran>)JsonConvert.DeserializeObject(note, (typeof(List<BoxTran>))));
                _isBusy.IsVisible = false;

                if (list.IsRefreshing)
                    list.IsRefreshing = false;
                // _dep is empty when ResultValue is 0, otherwise the stored staff name and
                // nickname joined by two spaces. It only decides whether the TotalReport sort
                // controls are switched on.
                string _dep = pageModel.ResultValue == 0 ? "" : CrossSettings.Current.GetValueOrDefault("staffname", "") + "  " + CrossSettings.Current.GetValueOrDefault("Staffnick", "");
                int c = Convert.ToInt32(pageModel.Model);
                // Sale and Purchase re-enable the same two buttons that Refresh disabled. The
                // order button stays disabled for them.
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
                    // For TotalReport, sorting is offered only when staff details came back, and
                    // ChngeSort re-applies the stored sortMod so the highlighted label and arrows
                    // match loadInfo.
                    if (!string.IsNullOrEmpty(_dep))
                    {
                        order.Disable = false;
                        Nsort.IsVisible = true;
                        BsoftF.IsVisible = true;
                        ChngeSort(loadInfo.sortMod);
                    }
                }
                // A count of zero opens the filter page inside a blue navigation bar instead of
                // showing an empty list, and hides the footer.
                if (c == 0)
                {
                    var anvigation = new NavigationPage(new FilterTransaction("ListAccounting",false)) { BarBackgroundColor = Color.FromHex("#0076CE"), BarTextColor = Color.White };
                    CurrentApp.PushAsync(anvigation);
                    _footer.IsVisible = false;
                }
                else
                {
                    // The list is always shown newest first by CreatedOn, whatever field the
                    // server sorted on.
                    list.ItemsSource = ((MResponse<List<BoxTran>>)pageModel).Model.OrderByDescending(x => x.CreatedOn).ToList();
                    _footer.IsVisible = true;

                    // Scrolls with animation to the newest entry, which is the first one after the
                    // same ordering.
                    list.ScrollTo(((MResponse<List<BoxTran>>)pageModel).Model.OrderByDescending(x => x.CreatedOn).FirstOrDefault(), ScrollToPosition.End, true);
                }
            }
          
        }

       
        #region اتصال لیست به دیتابیس و ریلود لیست
        //set new source for listview using dadabase
        private async void Refresh()
        {
            // Both question panels are shown on each reload; RouteFactor_Clicked hides the first
            // one when nothing is selected.
            Question.IsVisible = true;
            Question2.IsVisible = true;
            string searchStr = "";
            #region تشخیص سرج بار پر یا خالی 
            // Every space in the search text becomes %, so "north shop" is sent as "north%shop". A
            // null search text sends an empty string.
            if (Searchbar.Text != null)
                searchStr = Searchbar.Text.Replace(" ", "%");
            #endregion
            // Stores the current invoice type under SaleOrPurchase; an unknown _type leaves the
            // previous value in place.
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
            // The action buttons stay disabled until SetList finishes and enables the ones allowed
            // for this type.
            routeFactor.Disable = true;
            router.Disable = true;
            order.Disable = true;
            // Resets the search flag that SearchBar_TextChanged sets to 1 while text is present.
            CrossSettings.Current.AddOrUpdateValue("search", 0);
            _isBusy.IsVisible = true;
            _footer.IsVisible = true;
            await SetList(searchStr, loadInfo.SearchField);
        }
        #endregion
      
       

        #region مرتب سازی لیست گزارش 
        /// <summary>
        /// Maps a choice to the label highlight, arrow visibility and loadInfo sort settings. "1",
        /// "2" and "3" give the same results as "time", "number" and "payment", except that "1"
        /// also sets sortMod to "time". "back" and "forward" keep CreatedOn as the field and store
        /// "time" or "backTime" as the mode. An unmatched choice changes nothing.
        /// </summary>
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

                // This branch sets only SearchField and keeps the current sortMod.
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
        /// <summary>
        /// Clears the login flag and access right in the settings, then replaces the whole main
        /// page with a new MainPage, so the page cannot be reached again by going back.
        /// </summary>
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
           
            // Without a selection, the handler hides only the first question panel and keeps the
            // second visible.
            if (list.SelectedItem != null)
            {
                BoxTran sl = (BoxTran)list.SelectedItem;
                // The PageAccount popup is pushed without awaiting and stays up as a waiting
                // overlay while the invoice items are fetched; it is popped after the model is
                // built.
                PageAccount pageViewSet = new PageAccount("Lanscape", null, null);
                PopupNavigation.Instance.PushAsync(pageViewSet);
                 BoxTranDB boxTran = new BoxTranDB();
                // The selected transaction is saved locally through BoxTranDB before its items are
                // requested.
                int save = await boxTran.SaveItem(sl);
                HttpClient webClient = new AHttpClient("printFactor");
                HttpContent stringContent = new StringContent(JsonConvert.SerializeObject(new MRequest<int> { Code = sl.BTranId }));
                // Items are requested by BTranId, and .Result waits synchronously for the response
                // and its body.
                var rslt = webClient.PostAsync(CrossSettings.Current.GetValueOrDefault("apiurl", "") + "/api/CallBack/GetTranListItem", stringContent).Result;
                string note = rslt.Content.ReadAsStringAsync().Result;

                TranDetailListModel model = boxTran.GetListItem((List<BoxTranItem>)JsonConvert.DeserializeObject(note, (typeof(List<BoxTranItem>))), null);
                PopupNavigation.Instance.PopAsync();
                // Replaces the main page with the print page for this invoice and its loaded item
                // model instead of pushing it on the stack.
                var anvigation = new NavigationPage(new Print(_type,list.SelectedItem,model)) { BarBackgroundColor = Color.FromHex("#0076CE"), BarTextColor = Color.White };
                Application.Current.MainPage = anvigation;
            }
            else
            {
                Question.IsVisible = false;
                Question2.IsVisible = true;
            }

        }

        /// <summary>
        /// Runs two server requests, both with an empty search text, then exports the list
        /// currently on screen together with a one-row summary and the selected region.
        /// </summary>
        async void Print_Clicked(object sender, EventArgs e)
        {
            _isBusy.IsVisible = true;
            Task<List<BoxTran>> _source;
            TranListModel _lstDB;
            BoxTranDB httpAPI = new BoxTranDB();
            string searchStr = "";
            #region download from API
            HttpClient webClient = new AHttpClient("SearchPageGetAllLazyLoad");
            // The order string joins field and direction, e.g. "CreatedOn" and "desc" give
            // "CreatedOn desc".
            HttpContent stringContent = new StringContent(JsonConvert.SerializeObject(new MRequest<string> { SearchText = searchStr, OrderBy = loadInfo.SearchField + " " + loadInfo.direction}));
            var rslt = webClient.PostAsync(CrossSettings.Current.GetValueOrDefault("apiurl", "") + "/api/CallBack/GetSearchText", stringContent).Result;
            string note = rslt.Content.ReadAsStringAsync().Result;
            List<BoxTran> result = (List<BoxTran>)JsonConvert.DeserializeObject(note, (typeof(List<BoxTran>)));
            // The downloaded list is wrapped in a task and waited on below; the export further
            // down uses list.ItemsSource rather than this result.
            _source = Task.Run(() => result);
            HttpClient webClient2 = new AHttpClient("countTram");
            HttpContent stringContent2 = new StringContent(JsonConvert.SerializeObject(new MRequest<string> { SearchText = searchStr, OrderBy = "" }));
            var rslt2 = webClient2.PostAsync(CrossSettings.Current.GetValueOrDefault("apiurl", "") + "/api/CallBack/GetSearchText", stringContent2).Result;
            string note2 = rslt2.Content.ReadAsStringAsync().Result;
            // The second request uses the countTram client with no ordering, and the count is read
            // from the Model of the BoxTranDB result.
            _lstDB = httpAPI.GetList("SearchcountTram", "", 1, (List<BoxTran>)JsonConvert.DeserializeObject(note2, (typeof(List<BoxTran>))));
            _source.Wait();
            #endregion
            _isBusy.IsVisible = false;
            // The three type branches fill the summary the same way. For a count of 12,
            // NumOfReport is "12" and AmtOfReport is 12 formatted as currency with no decimals in
            // the culture held by LoadInfo.language.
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
            // Assumes ItemsSource is an IEnumerable<BoxTran> set by SetList. It takes the first
            // summary row and the region picker's current item.
            ConvertToXl(((IEnumerable<BoxTran>)list.ItemsSource).ToList(), PickOfRegion.SelectedItem, lst[0]);
            
        }


        /// <summary>
        /// Searching simply reloads; Refresh reads the search bar text itself.
        /// </summary>
        private async void Searchbar_SearchButtonPressed(object sender, EventArgs e)
        {
            Refresh();

        }
        /// <summary>
        /// Focusing the search bar closes the currency picker and, on the total report, hides every
        /// sort arrow until SetList calls ChngeSort again.
        /// </summary>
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
        /// <summary>
        /// Only an exact empty string resets the flag to 0; any other value, null included, sets it
        /// to 1.
        /// </summary>
        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Searchbar.Text == "")
                CrossSettings.Current.AddOrUpdateValue("search", 0);
            else
                CrossSettings.Current.AddOrUpdateValue("search", 1);
        }

        #endregion
        #region صفحه فیلتر و انتخاب ارز
        /// <summary>
        /// Toggles the currency picker; Focus opens its selection list as soon as it becomes
        /// visible.
        /// </summary>
        private void BtnPkrCUR_Clicked(object sender, EventArgs e)
        {
            if (pickOfCUR.IsVisible == true)
            {
                pickOfCUR.IsVisible = false;
            }
            else
            {
                pickOfCUR.IsVisible = true;
                pickOfCUR.Focus();
            }

        }

        /// <summary>
        /// Each region change drops the stored region code and resets loadInfo's loading flag and
        /// item threshold to -1, then always reloads.
        /// </summary>
        private void PickRegion_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (CrossSettings.Current.Contains("gCoderegion"))
                CrossSettings.Current.Remove("gCoderegion");
            string region = PickOfRegion.SelectedItem.ToString();
            loadInfo.loadingOnePerAccessTimeRegion = false;
            loadInfo.itemTreshold = -1;
            // Choosing All also restores the currency button style and clears the stored currency.
            // It drops three local SQLite tables and removes many settings keys, login state and
            // staff name included, before the reload.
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

        /// <summary>
        /// CheckCurrency runs first so the lookups below have a default currency to return.
        /// </summary>
        private async void pickOfCUR_SelectedIndexChanged(object sender, EventArgs e)
        {
            BoxCurrencyDB db = new BoxCurrencyDB();
            BoxCurrency currF;
            string curr = pickOfCUR.SelectedItem.ToString();
            await db.CheckCurrency(); // ایجاد ارز پیش فرض
            // All takes the first stored currency and restores the button colours; any other entry
            // is looked up by its name. The picker is hidden in both cases.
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

        /// <summary>
        /// The selection handler also fires when the selection is cleared, so a null SelectedItem
        /// is ignored.
        /// </summary>
        private void list_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (list.SelectedItem != null)
            {
                _isBusy.IsVisible = true;
                var item = e.SelectedItem as BoxTran;
                // Stores the invoice number as text in the settings, then pushes the print page
                // without an item model. RouteFactor_Clicked instead loads the items first and
                // replaces the main page.
                CrossSettings.Current.AddOrUpdateValue("FactorNumber", item.FactorNumber.ToString());
                // PushAsync is not awaited, so the busy indicator is hidden right after the push
                // starts.
                Navigation.PushAsync(new Print(_type, item, null));
                _isBusy.IsVisible = false;
            }
        }

        /// <summary>
        /// The hardware back button logs out the same way Logout_Clicked does, and returning true
        /// stops the default back navigation.
        /// </summary>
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
