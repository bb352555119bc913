/*
 * Provides an options page that stores checkbox choices in Settings and App-wide format strings,
 * requests activation, and restores the local database from a backup. When the constructor gets 1,
 * the page switches to a balance view instead. In that view, OnAppearing groups the user's
 * accounts by currency and starts a detail query, which FSReport later awaits and hands to the
 * platform report service. Restore_Clicked either lists saved backups into a picker, whose
 * selection handler restores through the platform helper, or copies a browsed file locally and
 * passes it to RestoreData. The shared App.isRunning flag keeps button handlers from overlapping
 * while one of them awaits.
 */
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using SmartAccount.Models;
using SmartAccount.Setting;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.IO;
using SmartAccount.Sender;
using SmartAccount.Call;

namespace SmartAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SOptions : ContentPage
    {
        /// <summary>
        /// Copied from the constructor argument; OnAppearing loads balances only when it is 1.
        /// </summary>
        Int32 FS;
        /// <summary>
        /// Name of the file chosen for restore; the picker handler clears it before each selection.
        /// </summary>
        string File_Name;
        /// <summary>
        /// Reads and writes Settings directly, so changes are persisted but raise no
        /// property-changed notification.
        /// </summary>
        public string ReportFooter
        {
            get => Settings.ReportFooter;
            set
            {
                Settings.ReportFooter = value;
            }
        }
        /// <summary>
        /// The setter raises OnPropertyChanged so bindings on the list refresh when OnAppearing
        /// replaces it.
        /// </summary>
        public List<AccountList> ListOfAccount
        {
            get { return _listOfAccount; }
            set
            {
                _listOfAccount = value; OnPropertyChanged("ListOfAccount");
            }
        }
        List<object> fileList;
        /// <summary>
        /// Started in OnAppearing without awaiting, so the query runs while the page shows;
        /// FSReport awaits it before building the report.
        /// </summary>
        Task<List<AccountDetails>> DetailList;
        private List<AccountList> _listOfAccount;
        /// <summary>
        /// Remembers the highlighted cell so the next tap can reset its background.
        /// </summary>
        ViewCell lastCell;
        /// <summary>
        /// Started in the constructor and awaited in OnAppearing, so currencies load in parallel
        /// with page setup.
        /// </summary>
        Task<List<Currency>> currency;
        /// <summary>
        /// Built alongside the account list and passed to GetLastDate to fetch the report details.
        /// </summary>
        List<Account> listbal;
        /// <summary>
        /// The argument defaults to 0, which shows the plain options layout.
        /// </summary>
        public SOptions(Int32 FS=0)
        {
            InitializeComponent();
            // Activation is disabled when the device identifier already matches the decoded
            // ActiveApp setting.
            if (DependencyService.Get<ISALocHelper>().GetIdentifier().Equals(SecureEx.DgetAuth(Settings.ActiveApp)))
                Active.IsEnabled = false;
            list.SeparatorColor = Color.Black;
           
            // Balance mode adds the PDF toolbar button, hides the options panel, shows the balance
            // panel and starts the currency query.
            if (FS == 1)
            {
                this.ToolbarItems.Add(new ToolbarItem
                {
                    IconImageSource = "PDF.png",
                    Priority = 0,
                    Order = ToolbarItemOrder.Primary,
                    Command = new Command(FSReport)
                });
                this.FS = FS;
                this._opthins.IsVisible = false;
                this.FState.IsVisible = true;
                Title = App._resourceApp.GetString("FStanding");
                currency = new SARepository<Currency>(App.Database).GetAllAsync();
                // Selection is cleared by List_Clicked only in this mode.
                list.ItemSelected += List_Clicked;
            }
            // Each label and button gets the same scaled size, so text follows the app's font
            // setting.
            LTime.FontSize = Sender.Sender.GetScaledFontSize();
            LDot.FontSize = Sender.Sender.GetScaledFontSize();
            EReportFooter.FontSize = Sender.Sender.GetScaledFontSize();
            FSize.FontSize = Sender.Sender.GetScaledFontSize();
            Active.FontSize = Sender.Sender.GetScaledFontSize();
            Fenterd.FontSize = Sender.Sender.GetScaledFontSize();
            _Restore.FontSize = Sender.Sender.GetScaledFontSize();
            // Stored value "1" means unchecked; any other value, null included, leaves the box
            // checked.
            if (Settings.Cent == "1")
            { checkEdit.IsChecked = false; }
            else{ checkEdit.IsChecked = true; }
            if (Settings.OpTime == "1")
                checkTime.IsChecked = false;
            else  checkTime.IsChecked = true;
            if (Settings.Font == "1")
                checkFont.IsChecked = false;
            else checkFont.IsChecked = true;
        }
        void OnCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Checked stores "2" and unchecked stores "1", matching how the constructor reads the
            // value back.
            if ((sender as CheckBox).IsChecked)
            {
                Settings.Cent = "2";
                // A language-specific format wins when set; otherwise two decimals with group
                // separators, e.g. 1234.5 shows as "1,234.50".
                App.AmtFormat = Models.lang.amtFormat ?? "{0:#,#.00}";
            }
            else
            {
                Settings.Cent = "1";
                App.AmtFormat = Models.lang.amtFormat ?? "{0:#,#.00}";
            }
        }
        void OnCheckedChangedF(object sender, CheckedChangedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked)
            {
                Settings.Font = "2";
            }
            else
            {
                Settings.Font = "1";
            }
        }
        /// <summary>
        /// Async void, so exceptions here are not caught by the caller.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (FS == 1)
            {

                List<AccountList> acclst = new List<AccountList>();
                // The cast requires the page's BindingContext to be an FStandnig; its account name
                // is also kept in App for later use.
                App.FSACCNAME = ((FStandnig)this.BindingContext).AccName;
                var accnts = await GetAccounts();
                var currs = await currency;

                // If either list is empty, ListOfAccount keeps its previous value and listbal is
                // not rebuilt.
                if (accnts?.Count > 0 && currs?.Count > 0)
                    {
                    listbal = new List<Account>();
                    foreach (var item in accnts)
                    {
                        // Accounts with currency Id 0 get no group and no balance entry.
                        if (item.CurrencyId != 0)
                        {
                            AccountList accl = new AccountList { item };
                            // Each account becomes its own group headed by its currency
                            // description; a currency Id with no matching row makes Desc throw.
                            accl.Heading = currs.Where(c => c.Id == item.CurrencyId).FirstOrDefault().Desc;
                            // The currency description is carried in User.Name, so each balance
                            // entry is labelled by currency.
                            listbal.Add(new Models.Account { AccBalance = item.AccBalance, User = new User() { Name = accl.Heading }, UserId = item.UserId, CurrencyId = item.CurrencyId });
                            acclst.Add(accl);
                        }
                    }
                    ListOfAccount = acclst;                    
                }
                list.ItemsSource = ListOfAccount;
                // Not awaited here; FSReport awaits this task when the PDF button is pressed.
                DetailList = new SARepository<Transaction>(App.Database).GetLastDate(listbal);
            }
        }
        void OnCheckedChangedT(object sender, CheckedChangedEventArgs e)
        {
            // Checked includes the clock time in both the display and report formats, e.g.
            // "2020/01/05 3:07 PM" instead of "2020/01/05".
            if ((sender as CheckBox).IsChecked)
            {
                Settings.OpTime = "2";
                App.TimeFormat = Models.lang.TimeFormat ?? "{0:yyyy/MM/dd h:mm tt}";
                App.RepTFormat = Models.lang.RepFormat ?? "yyyy/MM/dd h:mm tt";
            }
            else
            {
                Settings.OpTime = "1";
                App.TimeFormat = Models.lang.TimeFormat ?? "{0:yyyy/MM/dd}";
                App.RepTFormat = Models.lang.RepFormat ?? "yyyy/MM/dd";
            }
        }

        async Task<List<Account>> GetAccounts()
        {
            // Filters on the userId of the FStandnig in the BindingContext, so that context must
            // be set first.
            var accnts = await new SARepository<Account>(App.Database).GetALLWhereAsync(a => a.UserId == ((FStandnig)this.BindingContext).userId);
            return accnts;
        }
        void List_Clicked(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection raises ItemSelected again with null; this return stops that
            // second call and lets the same row be tapped again.
            if (e.SelectedItem == null) return;
            (sender as ListView).SelectedItem = null;
        }
        void ViewCell_Tapped(object sender, EventArgs e)
        {
            // Only one cell stays highlighted: the previous one goes transparent before the tapped
            // one turns white.
            if (lastCell != null)
                lastCell.View.BackgroundColor = Color.Transparent;
            var viewCell = (ViewCell)sender;
            // A cell with no View is not highlighted and does not replace lastCell.
            if (viewCell.View != null)
            {
                viewCell.View.BackgroundColor = Color.White;
                lastCell = viewCell;
            }
        }
        /// <summary>
        /// Any failure, including one from the awaited detail query, ends in an error alert rather
        /// than propagating.
        /// </summary>
        async void FSReport()
        {
            try
            {
                // Cleared first so a report that stops early leaves no earlier file name behind.
                App.ReportFileName = string.Empty;
                if (ListOfAccount.Count() <= 0) return;
                List<AccountDetails> itemlist = await DetailList;
                if (itemlist != null)
                {
                    // An empty detail list produces no report.
                    if (!itemlist.Any()) return;
                    // Company details come from the row with Id 1.
                    Company_INFO COMP = await new SARepository<Company_INFO>(App.Database).GetAsync(a => a.Id == 1);
                    // The platform report receives the details, the currency group and account
                    // name, then the company row, in this order.
                    var ss = new List<Object>() { itemlist,
                                new RepClass{ CurrGroup=((FStandnig)this.BindingContext).userGroup,_searchName=((FStandnig)this.BindingContext).AccName} ,
                            COMP};
                    DependencyService.Get<IFontPath>().TotalRep(ss);
                }
            }
            catch (Exception em)
            {
                await DisplayAlert(App._resourceApp.GetString("error"), em.Message, App._resourceApp.GetString("ok"));
            }
        }
        async void FrDesc_Clicked(object sender, EventArgs e)
        {
            // A handler already running makes later taps return at once; every exit path below
            // resets the flag.
            if (App.isRunning) return;
            App.isRunning = true;
            // The half-opacity flash for 200 ms gives visible tap feedback before navigation.
            Fenterd.Opacity = 0.5;
            await Task.Delay(200);
            Fenterd.Opacity = 1;
            await Navigation.PushAsync(new FEnterd(), true);
            App.isRunning = false;
        }
        async void Active_Clicked(object sender, EventArgs e)
        {
            if (App.isRunning) return;
            App.isRunning = true;
            Active.Opacity = 0.5;
            await Task.Delay(200);
            Active.Opacity = 1;
            // The request flow runs only while no activation value is stored.
            if (string.IsNullOrEmpty(Settings.ActiveApp))
            {

                var answer = await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("Active"), App._resourceApp.GetString("ActivationRequest"), App._resourceApp.GetString("ok"), App._resourceApp.GetString("NO"));
                if (answer == true)
                {
                    // The second prompt shows the device identifier the user must send.
                    var answer1 = await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("Active"), App._resourceApp.GetString("Activerqst") +
                        App._resourceApp.GetString("sendCode") + DependencyService.Get<ISALocHelper>().GetIdentifier() + App._resourceApp.GetString("Tophone"), App._resourceApp.GetString("ok"), App._resourceApp.GetString("NO"));
                    if (answer1 == true)
                    {
                        // RequestActivation "2" and the "Setting" message record the request
                        // before the identifier is sent.
                        Settings.RequestActivation = "2";
                        MessagingCenter.Send(this, "Setting");
                        Call.Call.SendActive(DependencyService.Get<ISALocHelper>().GetIdentifier(), "00000000000000");
                    }
                }
            }
            App.isRunning = false;
        }
        /// <summary>
        /// Replaces the live database file with backupDB. Callers await it, since they delete
        /// backupDB once it returns.
        /// </summary>
        async Task RestoreData(string backupDB, string currentDB)
        {
            try
            {
                if (File.Exists(backupDB))
                {
                    var conn1 = new SQLiteAsyncConnection(backupDB, true);
                    // The highest-Id transaction is used to keep the voucher counter at or above
                    // the restored data. A file that is not a database, or has no transactions, is
                    // not copied.
                    var maxItem = await conn1.Table<Transaction>().OrderByDescending(p => p.Id).FirstOrDefaultAsync();
                    if (maxItem != null)
                    {
                        // The live database is closed before it is overwritten by File.Copy.
                        RepClass._closeDB();
                        File.Copy(backupDB, currentDB, true);
                        // The stored serial only grows: with SERNO "120", a restored voucher 150
                        // makes it "150", while voucher 90 leaves "120".
                        int num = maxItem.VoucherNo;
                        if (string.IsNullOrEmpty(Settings.SERNO) || int.Parse(Settings.SERNO) < num)
                        {
                            Settings.SERNO = num.ToString();
                        }
                        var curs = await conn1.Table<Currency>().ToListAsync();
                        // The first currency row becomes the default; an empty table throws into
                        // the catch after the copy has already happened.
                        Settings.DefCurrency = curs[0].CurName;
                        await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("Restore1"), App._resourceApp.GetString("Ntfy2"), App._resourceApp.GetString("ok"));
                        // The backup is deleted only after the success alert.
                        File.Delete(backupDB);
                    }
                    else
                        await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("Restore1"), "Please try again", App._resourceApp.GetString("ok"));
                }
                else
                    await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), "There is no data " , App._resourceApp.GetString("ok"));
            }
            catch
            {
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), "Please try again", App._resourceApp.GetString("ok"));
            }
        }
        private async void pickOfFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                File_Name = string.Empty;
                // Resetting ItemsSource in Restore_Clicked sets the index to -1, so that change
                // does not start a restore.
                if (pickOfFiles.SelectedIndex != -1)
                {
                    var answer = await DisplayAlert(App._resourceApp.GetString("Restore1"), App._resourceApp.GetString("Restore2"), App._resourceApp.GetString("ok"), App._resourceApp.GetString("NO"));
                    if (answer == true)
                    {
                        var answer1 = await DisplayAlert(App._resourceApp.GetString("Restore1"), App._resourceApp.GetString("rySure"), App._resourceApp.GetString("Restore3"), App._resourceApp.GetString("NO"));
                        if (answer1 == true)
                        {
                            // File_Name is set only after both confirmations.
                            File_Name = pickOfFiles.Items[pickOfFiles.SelectedIndex];
                            // Closed before the platform helper replaces the database file.
                            RepClass._closeDB();
                            DependencyService.Get<ISALocHelper>().RestoreDB("/SmartAcc/Backup", File_Name, DependencyService.Get<ISALocHelper>().GetLocalFilePath("SAccount.db3"), true);
                        }
                    }
                }
            }
            catch (Exception em)
            {
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), em.Message, App._resourceApp.GetString("ok"));
            }
        }

        async void Restore_Clicked(object sender, EventArgs e)
        {
            if (App.isRunning) return;
            App.isRunning = true;
            _Restore.Opacity = 0.5;
            await Task.Delay(200);
            _Restore.Opacity = 1;
            try
            {
                // Permissions are checked before listing files or opening the picker.
                DependencyService.Get<ISALocHelper>().checkperm();
                string action = await Application.Current.MainPage.DisplayActionSheet(App._resourceApp.GetString("Restore1"), App._resourceApp.GetString("Exit"), null, new string[] { App._resourceApp.GetString("Restore"), App._resourceApp.GetString("Browse") });
                if (action == App._resourceApp.GetString("Restore"))
                {
                    string[] ff = DependencyService.Get<ISALocHelper>().ListFiles();
                    fileList = new List<object>();
                    foreach (string bb in ff)
                    {
                        // Keeps the text after "Backup/", which is seven characters long, e.g.
                        // ".../SmartAcc/Backup/a.db3" gives "a.db3".
                        fileList.Add(new PickerItem<string>(bb.Substring(bb.IndexOf("Backup/") + 7)));
                    }
                    pickOfFiles.ItemsSource = null;
                    // Cleared first so the picker reloads, then reversed so the last listed file
                    // comes first.
                    pickOfFiles.ItemsSource = fileList.Reverse<object>().ToList();
                    pickOfFiles.Focus();
                }
                else if (action == App._resourceApp.GetString("Browse"))
                {
                    // Picked bytes are written into this folder before any restore.
                    string rootPath = DependencyService.Get<ISALocHelper>().GetPath("drive");
                    FileData fileData = await CrossFilePicker.Current.PickFile();
                    if (fileData != null)
                    {
                        var fileName = fileData.FilePath;
                        File_Name = fileData.FileName;
                        // The picked file's full contents are read into memory.
                        byte[] savedata = fileData.DataArray;
                        // An empty pick returns here, releasing the guard first.
                        if (savedata.Length == 0)
                        {
                            await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), "No Data found", App._resourceApp.GetString("ok"));
                            App.isRunning = false;
                            return;
                        }
                        string file_name = Path.Combine(rootPath, File_Name);
                        string dbfilename = file_name + ".db3";
                        // FileMode.Create overwrites any earlier copy with the same name.
                        using (FileStream destination = new FileStream(file_name, FileMode.Create))
                        {
                            destination.Write(savedata, 0, savedata.Length);
                        }
                        // Text after the last dot, lowercased, so "Data.DB3" gives "db3"; a name
                        // with no dot yields the whole name.
                        string extension = File_Name.Substring(File_Name.LastIndexOf(".") + 1).ToLower();
                        if (extension == "db3")
                        {
                            // Three confirmations are needed before the live database is replaced.
                            if (File.Exists(file_name))
                            {
                                var answer = await DisplayAlert(App._resourceApp.GetString("Restore1"), App._resourceApp.GetString("Ntfy") + File_Name, App._resourceApp.GetString("ok"), App._resourceApp.GetString("NO"));
                                if (answer == true)
                                {
                                    var answer1 = await DisplayAlert(App._resourceApp.GetString("Restore1"), App._resourceApp.GetString("Restore2"), App._resourceApp.GetString("ok"), App._resourceApp.GetString("NO"));
                                    if (answer1 == true)
                                    {
                                        var answer2 = await DisplayAlert(App._resourceApp.GetString("Restore1"), App._resourceApp.GetString("rySure"), App._resourceApp.GetString("Restore3"), App._resourceApp.GetString("NO"));
                                        if (answer2 == true)
                                        {
                                            // The database is also closed here, before RestoreData
                                            // copies over it.
                                            RepClass._closeDB();
                                            await RestoreData(file_name, DependencyService.Get<ISALocHelper>().GetLocalFilePath("SAccount.db3"));
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Other extensions are copied again under a ".db3" name and opened as
                            // SQLite to check they hold a Transaction table.
                            if (File.Exists(file_name))
                            {
                                try
                                {
                                    using (FileStream destination = new FileStream(dbfilename, FileMode.Create))
                                    {
                                        destination.Write(savedata, 0, savedata.Length);
                                    }
                                    var acc = new SQLiteAsyncConnection(dbfilename, true);
                                    // A file that is not a readable database throws here, which
                                    // skips the prompts and goes to the catch.
                                    var add = await acc.Table<Transaction>().OrderByDescending(p => p.Id).FirstOrDefaultAsync();
                                    var answer = await DisplayAlert(App._resourceApp.GetString("Restore1"), App._resourceApp.GetString("Ntfy") + File_Name, App._resourceApp.GetString("ok"), App._resourceApp.GetString("NO"));
                                    if (answer == true)
                                    {
                                        var answer1 = await DisplayAlert(App._resourceApp.GetString("Restore1"), App._resourceApp.GetString("Restore2"), App._resourceApp.GetString("ok"), App._resourceApp.GetString("NO"));
                                        if (answer1 == true)
                                        {
                                            var answer2 = await DisplayAlert(App._resourceApp.GetString("Restore1"), App._resourceApp.GetString("rySure"), App._resourceApp.GetString("Restore3"), App._resourceApp.GetString("NO"));
                                            if (answer2 == true)
                                            {
                                                RepClass._closeDB();
                                                await RestoreData(dbfilename, DependencyService.Get<ISALocHelper>().GetLocalFilePath("SAccount.db3"));
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                    await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("Restore1"), App._resourceApp.GetString("Ntfy1") , App._resourceApp.GetString("ok")
                                        , App._resourceApp.GetString("Exit"));
                                    // The failed ".db3" copy is deleted; the outer cleanup below
                                    // also handles the first copy.
                                    File.Delete(dbfilename);
                                }
                            }
                        }
                        // The copies are removed once the picked file is handled.
                        if (File.Exists(file_name)) File.Delete(file_name);
                        if (File.Exists(dbfilename)) File.Delete(dbfilename);
                    }
                }
                var db = new SmartAccountDB(DependencyService.Get<ISALocHelper>().GetLocalFilePath("SAccount.db3"));
            }
            catch (Exception em)
            {
                // On iOS the error is shown as an alert; elsewhere the platform helper opens a
                // document instead.
                if (Device.RuntimePlatform == "iOS")
                    await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), em.Message, App._resourceApp.GetString("ok"));
                else DependencyService.Get<ISALocHelper>().OpenDocument();
                App.isRunning = false;
            }
            // Reached after a normal finish or after the catch, so the guard is always released.
            App.isRunning = false;
        }
    }
}
