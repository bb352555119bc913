/*
 * Serves as the app's home menu, sending taps on tiles F1 to F8 and the two backup labels to
 * handlers that open pages, popups or a platform backup. The handlers share the static
 * App.isRunning flag as a busy guard. Each one returns at once if the flag is set, sets it, dims
 * its tile for 200 ms, navigates, then clears it. The transaction and operation tiles open only
 * when Settings.SERNO is at most 100 or the device identifier matches the DgetAuth value. Exiting,
 * from the toolbar or the back button, asks for confirmation, releases the SQLite connections,
 * then calls the platform Exit.
 */
using SmartAccount.Models;
using System;
using System.Diagnostics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartAccount.Setting;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Services;
using Plugin.Settings.Abstractions;
using SQLite;
using Spire.Xls;

namespace SmartAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Id of the entry chosen in a Search sender; SearchSucceed navigates only when it is above
        /// zero.
        /// </summary>
        private int UserSelected;
        /// <summary>
        /// InitializeComponent must run first, because the tap recognizers attach to the F1 to F8
        /// frames and labels it creates.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();
            setToolbar();
            var gcr = new TapGestureRecognizer();
            F1.GestureRecognizers.Add(gcr);
            gcr.Tapped += NewAcc_Clicked;
            var gcr1 = new TapGestureRecognizer();
            F2.GestureRecognizers.Add(gcr1);
            gcr1.Tapped += NewOp_Clicked;
            var gcr2 = new TapGestureRecognizer();
            F3.GestureRecognizers.Add(gcr2);
            gcr2.Tapped += NewTr_Clicked;
            var gcr3 = new TapGestureRecognizer();
            F4.GestureRecognizers.Add(gcr3);
            gcr3.Tapped += MngEvient_Clicked;
            var gcr4 = new TapGestureRecognizer();
            F5.GestureRecognizers.Add(gcr4);
            gcr4.Tapped += Services_Clicked;
            var gcr5 = new TapGestureRecognizer();
            F6.GestureRecognizers.Add(gcr5);
            gcr5.Tapped += Report_Clicked;
            // Clears the shared busy flag so the tiles respond even if an earlier page left it
            // set.
            App.isRunning = false;
            // With "NO", OnBackButtonPressed shows the exit prompt; with "OK", back presses are
            // ignored.
            Settings.Check = "NO";
            // On iOS the layout of mainbtn is forced left to right.
            if (Device.RuntimePlatform == "iOS")
                mainbtn.FlowDirection = FlowDirection.LeftToRight;

            var gcr6 = new TapGestureRecognizer();
            F7.GestureRecognizers.Add(gcr6);
            gcr6.Tapped += CurClass_Clicked;
            var gcr7 = new TapGestureRecognizer();
            F8.GestureRecognizers.Add(gcr7);
            gcr7.Tapped += Excel_Clicked;

            TapGestureRecognizer back = new TapGestureRecognizer();
            lblBacup.GestureRecognizers.Add(back);
            back.Tapped += Backup_Clicked;
            TapGestureRecognizer back1 = new TapGestureRecognizer();
            lblBacup1.GestureRecognizers.Add(back1);
            back1.Tapped += GDrive_Clicked;
        }
        /// <summary>
        /// Backup labels get two points less than the scaled size of the tile labels; OnAppearing
        /// calls this each time, so a changed scale takes effect on return.
        /// </summary>
        void Font()
        {
            var fntSize = Sender.Sender.GetScaledFontSize();
            lblBacup.FontSize = fntSize - 2;
            lblBacup1.FontSize = fntSize - 2;
            lbl1.FontSize = fntSize;
            lbl2.FontSize = fntSize;
            lbl3.FontSize = fntSize;
            lbl4.FontSize = fntSize;
            lbl7.FontSize = fntSize;
            lbl8.FontSize = fntSize;
            lbl5.FontSize = fntSize;
            lbl6.FontSize = fntSize;
        }
        /// <summary>
        /// Runs checkperm before the busy check, so it runs on every tap, even while another action
        /// is in progress.
        /// </summary>
        private async void Backup_Clicked(object sender, EventArgs e)
        {
            try
            {
                DependencyService.Get<ISALocHelper>().checkperm();
                if (App.isRunning)
                    return;
                App.isRunning = true;
                _Backup.Opacity = 0.5;
                await System.Threading.Tasks.Task.Delay(200);
                _Backup.Opacity = 1;
                // Not awaited. DoBackup clears isRunning only on its zero and exception branches,
                // so after a successful call from here the flag stays set.
                DoBackup(false);
            }
            catch { }
        }
        /// <summary>
        /// Passes type unchanged to the platform Backup: false from the local backup label, true
        /// from the second label.
        /// </summary>
        private async void DoBackup(bool type)
        {
            // SERNO must parse as an integer; 0 is treated as no data, and the user gets an alert
            // instead of a backup.
            if (int.Parse(Settings.SERNO) == 0)
            {
                App.isRunning = false;
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("BCK1"),
                  "There are no data", App._resourceApp.GetString("ok"));
            }
            else
                try
                {
                    DependencyService.Get<ISALocHelper>().Backup(type);
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"),
                   ex.Message, App._resourceApp.GetString("ok"));
                    App.isRunning = false;
                }
        }
        /// <summary>
        /// Not async. DoBackup returns to this method at its first await, and the guard is cleared
        /// right after. The catch also clears it, so a throwing checkperm does not lock the page.
        /// </summary>
        private void GDrive_Clicked(object sender, EventArgs e)
        {
            try
            {
                DependencyService.Get<ISALocHelper>().checkperm();
                if (App.isRunning)
                    return;
                App.isRunning = true;
                DoBackup(true);
                App.isRunning = false;
            }
            catch
            {
                App.isRunning = false;
            }
        }
        /// <summary>
        /// Always returns true, so the platform never handles the press itself. The prompt is
        /// queued on the main thread, and this method returns before the user answers.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (Settings.Check == "OK")
                return true;
            Device.BeginInvokeOnMainThread(async () =>
            {
                bool result = await DisplayAlert(App._resourceApp.GetString("Exit"),
                    App._resourceApp.GetString("_Exit"),
                    App._resourceApp.GetString("ok"),
                    App._resourceApp.GetString("NO"));
                // Result is true when the "ok" button is chosen.
                if (result)
                {
                    // The connection pool is reset and the database closed first, so the SQLite
                    // file is released before the process ends.
                    SQLiteAsyncConnection.ResetPool();
                    RepClass._closeDB();
                    DependencyService.Get<ISALocHelper>().Exit();
                }
            });
            return true;
        }
        /// <summary>
        /// Pushes SettingPage without calling Init, unlike CurClass_Clicked, which calls Init(true)
        /// first.
        /// </summary>
        private void Setting_Activated(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SettingPage());
        }

        async void NewOp_Clicked(object sender, EventArgs e)
        {
            if (App.isRunning)
                return;
            App.isRunning = true;
            F2.Opacity = 0.5;
            await System.Threading.Tasks.Task.Delay(200);
            F2.Opacity = 1;
            // If SERNO is above 100 and the identifiers differ, nothing opens and the guard is
            // simply cleared.
            if (int.Parse(Settings.SERNO) <= 100 ||
                DependencyService.Get<ISALocHelper>().GetIdentifier().Equals(Sender.SecureEx.DgetAuth(Settings.ActiveApp)))
            {
                if (!Preferences.ContainsKey("firstOpen"))
                {
                    // The key is written before the queries run, so the currency prompt is offered
                    // at most once, even if a query throws.
                    Preferences.Set("firstOpen", "True");
                    List<SmartAccount.Models.Transaction> TList = await new SARepository<SmartAccount.Models.Transaction>(App.Database).GetAllAsync();
                    // Example: 0 transactions and 1 currency gives the prompt; 0 transactions and
                    // 2 currencies go straight to UserList.
                    if (TList.Count == 0 && (await new SARepository<SmartAccount.Models.Currency>(App.Database).GetAllAsync()).Count == 1)
                    {
                        bool yes = await DisplayAlert(App._resourceApp.GetString("AddCurrency"), App._resourceApp.GetString("NewCurrency"), App._resourceApp.GetString("ok"), App._resourceApp.GetString("NO"));
                        // Choosing yes opens only the AddCurrency popup, and UserList is not
                        // pushed.
                        if (yes)
                            await PopupNavigation.Instance.PushAsync(new AddCurrency(), true);
                        else
                            await Navigation.PushAsync(new UserList());
                    }
                    else
                        await Navigation.PushAsync(new UserList());
                }
                else
                    await Navigation.PushAsync(new UserList());
                App.isRunning = false;
            }
            else
                App.isRunning = false;
        }
        /// <summary>
        /// Follows the same gate and first-open check as NewOp_Clicked.
        /// </summary>
        private async void NewTr_Clicked(object sender, EventArgs e)
        {
            if (App.isRunning)
                return;
            App.isRunning = true;
            F3.Opacity = 0.5;
            await System.Threading.Tasks.Task.Delay(200);
            F3.Opacity = 1;
            if (int.Parse(Settings.SERNO) <= 100 ||
                DependencyService.Get<ISALocHelper>().GetIdentifier().Equals(Sender.SecureEx.DgetAuth(Settings.ActiveApp)))
            {
                if (!Preferences.ContainsKey("firstOpen"))
                {
                    Preferences.Set("firstOpen", "True");
                    List<SmartAccount.Models.Transaction> TList = await new SARepository<SmartAccount.Models.Transaction>(App.Database).GetAllAsync();
                    if (TList.Count == 0 && (await new SARepository<SmartAccount.Models.Currency>(App.Database).GetAllAsync()).Count == 1)
                    {
                        bool yes = await DisplayAlert(App._resourceApp.GetString("AddCurrency"), App._resourceApp.GetString("NewCurrency"), App._resourceApp.GetString("ok"), App._resourceApp.GetString("NO"));
                        // DoNewTran runs whether or not the user accepted the AddCurrency popup.
                        if (yes)
                            await PopupNavigation.Instance.PushAsync(new AddCurrency(), true);
                        DoNewTran();
                    }
                    else
                        DoNewTran();
                }
                else
                    DoNewTran();
                App.isRunning = false;
            }
            else
                App.isRunning = false;
        }

        /// <summary>
        /// Callers do not await this method, so their busy guard is cleared before the push
        /// completes; exceptions from the push are swallowed.
        /// </summary>
        private async void DoNewTran()
        {
            try
            {
                // Type 0 in basic mode and 2 otherwise; AddTranPage always gets 0 for its other
                // two arguments.
                int t_type = 0;
                if (!Settings.IsBasic)
                    t_type = 2;
                AddTranPage obj = new AddTranPage(0, t_type, 0);
                await Navigation.PushAsync(obj);
            }
            catch { }
        }
        /// <summary>
        /// Adds one secondary toolbar item whose command calls the parameterless Exit_Clicked
        /// overload.
        /// </summary>
        private void setToolbar()
        {
            try
            {
                var exit1 = new ToolbarItem
                {
                    IconImageSource = "Exit.png",
                    Priority = 0,
                    Order = ToolbarItemOrder.Secondary,
                    Command = new Command(Exit_Clicked)
                };
                ToolbarItems.Add(exit1);
            }
            catch { }
        }
        private void Exit_Clicked()
        {
            // Queued on the main thread because DisplayAlert must run there; any failure in the
            // close sequence is swallowed.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    bool result = await DisplayAlert(App._resourceApp.GetString("Exit"),
                        App._resourceApp.GetString("_Exit"),
                        App._resourceApp.GetString("ok"),
                        App._resourceApp.GetString("NO"));
                    if (result)
                    {
                        // Resetting the pool before _closeDB releases shared connections before
                        // the platform Exit is called.
                        SQLiteAsyncConnection.ResetPool();
                        RepClass._closeDB();
                        DependencyService.Get<ISALocHelper>().Exit();
                    }
                }
                catch { }
            });
        }
        /// <summary>
        /// Runs each time the page becomes visible, not only on first show.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                Font();
                ((Main)Application.Current.MainPage).IsGestureEnabled = true;
                // The cast to Main comes first, so if the root page is not a Main the catch skips
                // filling the default currency.
                if(string.IsNullOrEmpty(Settings.DefCurrency))
                {
                    // Uses the first stored currency. With an empty table, [0] throws, DefCurrency
                    // stays empty, and the fill is retried on the next appearance.
                    Settings.DefCurrency = (await new SARepository<Currency>(App.Database).GetAllAsync())[0].CurName;
                }
            }
            catch { }
        }
        /// <summary>
        /// The sender must be a Search; any cast or lookup failure is swallowed.
        /// </summary>
        async void SearchSucceed(object sender, EventArgs e)
        {
            try
            {
                SmartAccount.Search obj = (SmartAccount.Search)sender;
                UserSelected = obj.UserSelected.Id;
                if (UserSelected > 0)
                {
                    var navigation = this.Navigation;
                    List<Currency> allitem = await new SARepository<Currency>(App.Database).GetAllWhereChildAsync(c => c.CurName == Settings.DefCurrency);
                    // FirstOrDefault hands DoTransaction null when no currency matches
                    // DefCurrency.
                    await navigation.PushAsync(new DoTransaction(allitem.FirstOrDefault(), UserSelected));
                }
            }
            catch { }
        }
        /// <summary>
        /// Opens AddAccount as an animated popup with a single-space argument.
        /// </summary>
        async void NewAcc_Clicked(object sender, EventArgs e)
        {
            if (App.isRunning)
                return;
            App.isRunning = true;
            F1.Opacity = 0.5;
            await System.Threading.Tasks.Task.Delay(200);
            F1.Opacity = 1;
            await PopupNavigation.Instance.PushAsync(new AddAccount(" "), true);
            App.isRunning = false;
        }
        /// <summary>
        /// A new ReportType is built on each tap, so GetReport is subscribed once per popup
        /// instance.
        /// </summary>
        async void Report_Clicked(object sender, EventArgs e)
        {
            if (App.isRunning)
                return;
            App.isRunning = true;
            F6.Opacity = 0.5;
            await System.Threading.Tasks.Task.Delay(200);
            F6.Opacity = 1;
            ReportType ReportType = new ReportType();
            ReportType.GetReport += GetReport;
            await PopupNavigation.Instance.PushAsync(ReportType, true);
            App.isRunning = false;
        }
        /// <summary>
        /// Reads both flags independently. If both are true, Report is pushed first and then
        /// TotalReport; if neither is, nothing opens.
        /// </summary>
        async void GetReport(object sender, EventArgs e)
        {
            bool radio = (sender as ReportType).radio;
            bool radio1 = (sender as ReportType).radio1;
            var TranList = (sender as ReportType).TranList;
            if (radio)
                await Navigation.PushAsync(new Report(TranList, null));
            if (radio1)
                await Navigation.PushAsync(new TotalReport());
        }
        /// <summary>
        /// Opens ManageEvent behind the usual busy guard and tile flash.
        /// </summary>
        async void MngEvient_Clicked(object sender, EventArgs e)
        {
            if (App.isRunning)
                return;
            App.isRunning = true;
            F4.Opacity = 0.5;
            await System.Threading.Tasks.Task.Delay(200);
            F4.Opacity = 1;
            await Navigation.PushAsync(new ManageEvent());
            App.isRunning = false;
        }

        /// <summary>
        /// Event-handler overload of Exit_Clicked, running the same confirm and close sequence as
        /// the toolbar command.
        /// </summary>
        private void Exit_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    bool result = await DisplayAlert(App._resourceApp.GetString("Exit"),
                    App._resourceApp.GetString("_Exit"),
                    App._resourceApp.GetString("ok"),
                    App._resourceApp.GetString("NO"));
                    if (result)
                    {
                        SQLiteAsyncConnection.ResetPool();
                        RepClass._closeDB();
                        DependencyService.Get<ISALocHelper>().Exit();
                    }
                }
                catch { }
            });
        }
        async void CurClass_Clicked(object sender, EventArgs e)
        {
            if (App.isRunning)
                return;
            App.isRunning = true;
            F7.Opacity = 0.5;
            await System.Threading.Tasks.Task.Delay(200);
            F7.Opacity = 1;
            // Init(true) runs before the push, so the page is set up in that mode before it
            // appears.
            SettingPage obj = new SettingPage();
            obj.Init(true);
            await Navigation.PushAsync(obj);
            App.isRunning = false;
        }
        async void Services_Clicked(object sender, EventArgs e)
        {
            if (App.isRunning)
                return;
            App.isRunning = true;
            F5.Opacity = 0.5;
            await System.Threading.Tasks.Task.Delay(200);
            F5.Opacity = 1;
            // Opens SOptions with argument 0.
            await Navigation.PushAsync(new SOptions(0));
            App.isRunning = false;
        }

        /// <summary>
        /// Opens DisplayExcelPage behind the same guard and 200 ms tile flash.
        /// </summary>
        private async void Excel_Clicked(object sender, EventArgs e)
        {
            if (App.isRunning)
                return;
            App.isRunning = true;
            F8.Opacity = 0.5;
            await System.Threading.Tasks.Task.Delay(200);
            F8.Opacity = 1;
            await Navigation.PushAsync(new DisplayExcelPage());
            App.isRunning = false;
        }
    }
}
