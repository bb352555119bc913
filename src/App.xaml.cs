/*
 * Builds the app's start-up state: it fills static formatting strings from language settings with
 * fallbacks, then picks the first page. If the password setting is active it goes straight to
 * Main; otherwise it shows a Login page inside a navigation bar, whose LoginSucceeded event later
 * swaps in Main. The database connection is opened lazily and shared through a static property. On
 * start it may run an activation prompt and then launches a background balance check.
 */
using System;
using Xamarin.Forms;
using SmartAccount.Services;
using System.Threading.Tasks;
using System.Resources;
using SmartAccount.lang;
using SmartAccount.Call;
using SmartAccount.Setting;
using SmartAccount.Models;

namespace SmartAccount
{
    public partial class App : Application
    {
        public static string active;
        public static int screenHeight;
        public static bool _Active;
        public static bool IsSharing;
        public static string AmtFormat;
        public static string TimeFormat;
        public static string ReportFileName;
        public static string RepTFormat;
        public static string FSACCNAME;
        public static string CloseBalFile;
        public static ResourceApp _resourceApp;
        public static ResourceManager resourcesApp;
        public static Boolean isRunning;
        static SmartAccountDB database;
        public App()
        {
            InitializeComponent();
            // Each format falls back to a default when the language value is null; with the
            // default, 1234.5 becomes "1,234.50". TimeFormat is a composite string for
            // string.Format, while RepTFormat is a bare pattern.
            AmtFormat = SmartAccount.Models.lang.amtFormat ?? "{0:#,#.00}";
            TimeFormat = SmartAccount.Models.lang.TimeFormat ?? "{0:yyyy/MM/dd}";
            RepTFormat = SmartAccount.Models.lang.RepFormat ?? "yyyy/MM/dd";
            try
            {
                if (!Settings.IsFirstLogin)
                {
                    SmartAccount.Setting.Settings.NoPass = "OK";
                }
                _resourceApp = new ResourceApp(resourcesApp);
                _Active = false;
                   {
                    // When the password setting is active the login page is skipped, and the
                    // handler is called directly with null arguments.
                    if (Settings.IsPassActive==true)
                    {
                        HandleLoginSucceeded(null, null);
                    }
                    else
                    {
                        // The login page is wrapped in a NavigationPage so it has a title bar,
                        // tinted blue with white text.
                        var loginP = new Login();
                        loginP.LoginSucceeded += HandleLoginSucceeded;
                        var sharePage = new NavigationPage(loginP);
                        Application.Current.MainPage = sharePage;
                        sharePage.BarBackgroundColor = Color.FromRgb(0, 118, 202);
                        sharePage.BarTextColor = Color.White;
                    }
                }
            }
            catch (Exception e)
            {
                Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), e.Message, App._resourceApp.GetString("ok"));
            }
        }

        /// <summary>
        /// Sets Main as the root page, both through this instance and through Application.Current.
        /// Any exception while building Main is ignored, so the current page stays on screen.
        /// </summary>
        void HandleLoginSucceeded(object sender, EventArgs e)
        {
            try { 
                Main mainP = new Main();
            this.MainPage = mainP;
            var page = new Main();
            Application.Current.MainPage = page;
            } catch { }
        }
        public static SmartAccountDB Database
        {
            get
            {
                // Created on first access and reused afterwards; the file path comes from the
                // platform helper registered with DependencyService.
                if (database == null)
                {
                    database = new SmartAccountDB(DependencyService.Get<ISALocHelper>().GetLocalFilePath("SAccount.db3"));
                    
                }
                return database;
            }
        }

        /// <summary>
        /// Only prompts when no activation value is stored. The device identifier is shown in the
        /// second dialog and is sent only if the user accepts both dialogs.
        /// </summary>
        private async void Active_Clicked()
        {
            if (string.IsNullOrEmpty(SmartAccount.Setting.Settings.ActiveApp))
            {
                bool answer = await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("Active"), App._resourceApp.GetString("trail"), App._resourceApp.GetString("ok"), App._resourceApp.GetString("NO"));
                if (answer)
                {
                    bool sendAct = await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("Active"), App._resourceApp.GetString("Activerqst") + App._resourceApp.GetString("sendCode") + (DependencyService.Get<ISALocHelper>().GetIdentifier()) + App._resourceApp.GetString("Tophone"), App._resourceApp.GetString("ok"), App._resourceApp.GetString("NO"));
                    if (sendAct)
                    {
                        SmartAccount.Call.Call.SendActive(DependencyService.Get<ISALocHelper>().GetIdentifier(), "00967700000000");
                    }
                }

            }
        }
        protected override void OnStart()
        {
            try { 

            active = "1";
          DependencyService.Get<ISALocHelper>().checkperm();
            // A non-numeric SERNO makes int.Parse throw, which the catch below reports. For
            // example, SERNO "150" with a non-matching identifier shows the prompt, while "50"
            // skips it.
            if (int.Parse(SmartAccount.Setting.Settings.SERNO) > 100 && DependencyService.Get<ISALocHelper>().GetIdentifier().Equals(SmartAccount.Sender.SecureEx.DgetAuth(Setting.Settings.ActiveApp)) == false)
            {
                // Not awaited, so _Active is set to true before the user answers the dialogs.
                Active_Clicked();
                    _Active = true;
            }
                // Runs on the thread pool without awaiting, so a failure inside the balance check
                // does not reach this catch.
                Task.Run(() => CheckBalances.CheckBalance());
        }
        catch (Exception e)
            {
                Application.Current.MainPage.DisplayAlert(_resourceApp.GetString("error"), e.Message, _resourceApp.GetString("ok"));
            }
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
