/*
 * Builds and runs the settings page: a list menu of options, switches for two settings, an email
 * entry, contact links and an activation button. The constructor fills the full menu, wires every
 * tap and selection handler, and starts loading user groups and transaction types from the
 * database. Init can then swap in a shorter class-only menu and hide the other sections.
 * OnAppearing reads the stored settings back into the switches, labels and logo icon, while the
 * toggle handlers and the back and disappear overrides write them. Selecting a menu row runs an
 * action here or asks the root page to navigate.
 */
using SmartAccount.Behavior;
using SmartAccount.Call;
using SmartAccount.CustomControls;
using SmartAccount.Models;
using SmartAccount.Sender;
using SmartAccount.Setting;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using PopupNavigation = Rg.Plugins.Popup.Services.PopupNavigation;
using RootPage = SmartAccount.Main;
using VisualElement = Xamarin.Forms.VisualElement;
using Device = Xamarin.Forms.Device;
using View = Xamarin.Forms.View;
using Application = Xamarin.Forms.Application;
using Plugin.Media;
using Plugin.Media.Abstractions;

namespace SmartAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingPage : ContentPage
    {
        /// <summary>
        /// Cell last highlighted by ViewCell_Tapped, so its background can be reset to transparent
        /// on the next tap.
        /// </summary>
        private ViewCell lastCell;
        /// <summary>
        /// Menu rows bound to ListViewMenu; OnAppearing and _logo_Clicked reach the Logo row by
        /// position 5, which is its place in the list built by AddItems.
        /// </summary>
        private ObservableCollection<HomeMenuItem> menuItems;
        /// <summary>
        /// Load of all transaction types, started in the constructor and not awaited in this class.
        /// </summary>
        private Task<List<TranType>> _TranType;
        private Task<List<UserGroup>> _UserGroup;
        /// <summary>
        /// Null when the application's main page is not a Main instance.
        /// </summary>
        private RootPage RootPage { get => Application.Current.MainPage as RootPage; }

        /// <summary>
        /// Called after the constructor, which has already built the full menu; with false nothing
        /// changes.
        /// </summary>
        public void Init(bool isItCurClass = false)
        {
            if (isItCurClass)
            {
                // Replaces the full menu with the four class entries: currency, transaction class,
                // account class and region.
                AddItemsClass();
                this.Title = App._resourceApp.GetString("CurClass");
                Head.IsVisible = false;
                AnEmail.IsVisible = false;
                Contact.IsVisible = false;
                SwitchConf.IsVisible = false;
                Adresses.IsVisible = false;
            }
        }
        public SettingPage()
        {
            InitializeComponent();
            AddItems();

            // Another screen sending "Setting" from an SOptions instance makes the activation
            // button's visibility be worked out again.
            MessagingCenter.Subscribe<SOptions>(this, "Setting", (sender) =>
            {
                Activation();
            });

            // One scaled size is applied to the email label and both switch labels so they match.
            var f = SmartAccount.Sender.Sender.GetScaledFontSize();

            _lblEmail.FontSize = f;
            lbl1.FontSize = f;
            lblpass.FontSize = f;

            // Both loads start here without awaiting, so the constructor does not block on the
            // database.
            _UserGroup = new SARepository<UserGroup>(App.Database).GetAllAsync();
            _TranType = new SARepository<TranType>(App.Database).GetAllAsync();

            App.isRunning = false;

            // Set to "NO" so OnBackButtonPressed does not block back navigation from its first
            // check.
            Settings.Check = "NO";

            _lblEmail.Text = Settings.SendEmail;
            var email = new TapGestureRecognizer();
            emailSetting.GestureRecognizers.Add(email);
            // Tapping the email area is what enables the email entry for editing.
            email.Tapped += (s, e) =>
            {
                _lblEmail.IsEnabled = true;
            };

            var Whats = new TapGestureRecognizer();
            whats.GestureRecognizers.Add(Whats);
            Whats.Tapped += Call.Call.whats_Clicked;

            var _Face = new TapGestureRecognizer();
            face.GestureRecognizers.Add(_Face);
            _Face.Tapped += Call.Call.Face_Clicked;



            var _Mailct = new TapGestureRecognizer();
            mailct.GestureRecognizers.Add(_Mailct);
            _Mailct.Tapped += async (sender, e) =>
            {
                await Call.Call.SendEmail(App._resourceApp.GetString("ApplicationName"), "", new List<string>() { "support@mail.example" });
            };

            // Share is handled before the switch; Logo and lang run local handlers, and every
            // other Id is cast to int and passed to the root page's navigation.
            ListViewMenu.ItemSelected += async (sender, e) =>
            {
                if (e.SelectedItem == null)
                    return;
                if (((HomeMenuItem)e.SelectedItem).Id == MenuItemType.Share)
                    Share_Clicked();
                else
                    switch (((HomeMenuItem)e.SelectedItem).Id)
                    {
                        case MenuItemType.Logo:
                            _logo_Clicked();
                            break;
                        case MenuItemType.lang:
                            Language_Clicked();
                            break;
                        default:
                            await RootPage.NavigateFromMenu((int)((HomeMenuItem)e.SelectedItem).Id);
                            break;
                    }
                ((ListView)sender).SelectedItem = null;
                };
        }

        /// <summary>
        /// Keeps at most one highlighted cell: the previous one turns transparent and the tapped
        /// one turns white and is remembered.
        /// </summary>
        void ViewCell_Tapped(object sender, EventArgs e)
        {
            if (lastCell != null)
                lastCell.View.BackgroundColor = Color.Transparent;
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                viewCell.View.BackgroundColor = Color.White;
                lastCell = viewCell;
            }
        }
        void AddItems()
        {
            menuItems = new ObservableCollection<HomeMenuItem>
            {

            new HomeMenuItem {Id = MenuItemType.lang , Title=App._resourceApp.GetString("Lang"),IconSource="1Language.png" },
            new HomeMenuItem {Id = MenuItemType.Currency, Title=App._resourceApp.GetString("AddCurrency") ,IconSource="1NewCurr.png" },
            new HomeMenuItem {Id = MenuItemType.TransCls , Title=App._resourceApp.GetString("Tranc") ,IconSource="1TranType.png"},
            new HomeMenuItem {Id = MenuItemType.AccountCls , Title=App._resourceApp.GetString("Accc") ,IconSource="1Accounts.png"},
            new HomeMenuItem {Id = MenuItemType.Region , Title=App._resourceApp.GetString("AddRegion"),IconSource="" },
            new HomeMenuItem {Id = MenuItemType.Logo, Title=App._resourceApp.GetString("Logo") ,IconSource="smartacc2.png"},
            new HomeMenuItem {Id = MenuItemType.Info, Title=App._resourceApp.GetString("Info") ,IconSource="1Info.png" },
             new HomeMenuItem {Id = MenuItemType.Share, Title=App._resourceApp.GetString("ShareApp") ,IconSource="1ShareApp.png"},
            new HomeMenuItem {Id = MenuItemType.Help, Title=App._resourceApp.GetString("Help"),IconSource="" }
            };

            // The binding context gets a projection of Id, Title and IconSource, while the rows
            // themselves come from ItemsSource below.
            ListViewMenu.BindingContext = menuItems.Select(s => new { s.Id, s.Title, s.IconSource });

            // Using the ObservableCollection as the source lets later inserts and removals in
            // _logo_Clicked show in the list.
            ListViewMenu.ItemsSource = menuItems;
        }
        void AddItemsClass()
        {
            menuItems = new ObservableCollection<HomeMenuItem>
            {
            new HomeMenuItem {Id = MenuItemType.Currency, Title=App._resourceApp.GetString("AddCurrency") ,IconSource="1NewCurr.png" },
            new HomeMenuItem {Id = MenuItemType.TransCls , Title=App._resourceApp.GetString("Tranc") ,IconSource="1TranType.png"},
            new HomeMenuItem {Id = MenuItemType.AccountCls , Title=App._resourceApp.GetString("Accc") ,IconSource="1Accounts.png"},
            new HomeMenuItem {Id = MenuItemType.Region , Title=App._resourceApp.GetString("AddRegion"),IconSource="" }
            };

            ListViewMenu.BindingContext = menuItems.Select(s => new { s.Id, s.Title, s.IconSource });

            ListViewMenu.ItemsSource = menuItems;
        }
        /// <summary>
        /// Hides the button when the device identifier equals the decoded stored activation value.
        /// Otherwise it is shown if App._Active is true, or if RequestActivation is "2"; in any
        /// other case its visibility is left as it was.
        /// </summary>
        void Activation()
        {
            if (DependencyService.Get<ISALocHelper>().GetIdentifier().Equals(SecureEx.DgetAuth(Settings.ActiveApp)))
            {
                btnActive.IsVisible = false;
                return;
            }

            if (App._Active == true)
            {
                btnActive.IsVisible = (App._Active == true);
            }
            else
            {
                if (Settings.RequestActivation == "2")
                    btnActive.IsVisible = true;
            }
        }

        /// <summary>
        /// Every time the page shows, the switches and their labels are reset from stored settings,
        /// so the UI follows what the toggle handlers saved.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                Activation();

                if (Settings.IsBasic)
                {
                    _switch.IsToggled = false;
                    lbl1.Text = App._resourceApp.GetString("acNo");
                }
                else
                {
                    _switch.IsToggled = true;
                    lbl1.Text = App._resourceApp.GetString("acOk");
                }

                // The switch is on when IsPassActive is false, so the switch and the stored flag
                // have opposite values.
                if (Settings.IsPassActive)
                {
                    Switch_Pass.IsToggled = false;
                    lblpass.Text = App._resourceApp.GetString("PassOff");
                }
                else
                {

                    Switch_Pass.IsToggled = true;
                    lblpass.Text = App._resourceApp.GetString("PassOn");
                }
                // A logo copied in by _logo_Clicked replaces the Logo row's icon when the file
                // exists; any exception in this method is ignored.
                string logo = DependencyService.Get<ISALocHelper>().GetPath("logo.jpg");
                if (File.Exists(logo))
                    menuItems[5].IconSource = logo;
            }
            catch
            {

            }


        }
        /// <summary>
        /// Returning true cancels the back navigation. It is cancelled when Check is "OK", or when
        /// the email is empty while IsPassActive is false, in which case an alert is shown and the
        /// entry gets focus.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (Settings.Check == "OK")
                return true;
            // The entered email is saved before the check, so it is kept even when navigation is
            // then blocked.
            Settings.SendEmail = _lblEmail.Text;

            if (string.IsNullOrEmpty(_lblEmail.Text) && Settings.IsPassActive == false)
            {
                DisplayAlert("Email", App._resourceApp.GetString("emailNote"), App._resourceApp.GetString("ok"));

                _lblEmail.Focus();
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// The email is saved here as well, so it is kept when the page is left without the back
        /// button; the alert and focus only come after the page has started to disappear.
        /// </summary>
        protected override async void OnDisappearing()
        {
            base.OnDisappearing();

            Settings.SendEmail = _lblEmail.Text;

            if (string.IsNullOrEmpty(_lblEmail.Text) && Settings.IsPassActive == false)
            {
                await DisplayAlert("Email", App._resourceApp.GetString("emailNote"), App._resourceApp.GetString("ok"));

                _lblEmail.Focus();
            }
        }
        /// <summary>
        /// On sets _Basic to null and shows "acOk"; off sets it to "OK" and shows "acNo".
        /// </summary>
        private void _switch_Toggled(object sender, ToggledEventArgs e)
        {
            if (e.Value)
            {
                lbl1.Text = App._resourceApp.GetString("acOk");
                Settings._Basic = null;
            }
            else
            {
                lbl1.Text = App._resourceApp.GetString("acNo");
                Settings._Basic = "OK";
            }
        }
        /// <summary>
        /// Same pattern for the password switch: on clears NoPass, off sets it to "OK".
        /// </summary>
        private void _Switch_Pass(object sender, ToggledEventArgs e)
        {
            if (e.Value)
            {
                lblpass.Text = App._resourceApp.GetString("PassOn");
                Settings.NoPass = null;
            }
            else
            {
                lblpass.Text = App._resourceApp.GetString("PassOff");
                Settings.NoPass = "OK";
            }
        }

        private void _Active_Clicked(object sender, EventArgs e)
        {
            // The popup push is not awaited, so this handler returns before the popup is shown.
            PopupNavigation.Instance.PushAsync(new ReminderPage(0), true);
        }

        void Question_Clicked(object sender, EventArgs e)
        {
            try
            {
                PopupNavigation.Instance.PushAsync(new HelpPage(3), true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Asks the user to pick a photo and copies it to the app's logo.jpg path; a cancelled pick
        /// returns null and leaves everything unchanged.
        /// </summary>
        async void _logo_Clicked()
        {
            try
            {
                await Application.Current.MainPage.DisplayAlert("Image Size", "Image size 128 * 128", "OK");

                var pickImg = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions()
                {
                    PhotoSize = PhotoSize.Medium,
                    CompressionQuality = 100 ,
                });

                if (pickImg == null)
                    return;

                string destnation = DependencyService.Get<ISALocHelper>().GetPath("logo.jpg");

                // The existing file is deleted first because File.Copy without overwrite throws
                // when the target already exists.
                if (File.Exists(destnation))
                    File.Delete(destnation);

                File.Copy(pickImg.Path, destnation);

                // With the full menu this gives 5. Inserting the same row at 5 moves the old entry
                // to 6, and RemoveAt(6) removes it, so the collection raises change events that
                // redraw the row with its new icon.
                int index = menuItems.IndexOf(menuItems[5]);
                menuItems[5].IconSource = destnation;
                menuItems[5].Id = MenuItemType.Logo;
                menuItems[5].Title = App._resourceApp.GetString("Logo");

                menuItems.Insert(index, menuItems[5]);
                menuItems.RemoveAt(index + 1);

                ListViewMenu.ItemsSource = menuItems;
            }
            catch (Exception ee)
            {
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ee.Message, App._resourceApp.GetString("ok"));
            }
        }

        /// <summary>
        /// Only a "yes" to the prompt leads to the reset and exit; a "no" leaves the app running.
        /// </summary>
        async void ChangeLang()
        {
            bool answer = await DisplayAlert(App._resourceApp.GetString("Exit"), "You have to sign out", App._resourceApp.GetString("ok"), App._resourceApp.GetString("NO"));

            if (answer)
            {
                // The connection pool is reset and the database closed before the app ends, so
                // the new language applies on the next start without an open handle left behind.
                SQLite.SQLiteAsyncConnection.ResetPool();
                RepClass._closeDB();
                DependencyService.Get<ISALocHelper>().Exit();
            }
        }

        /// <summary>
        /// Offers English or Arabic; "Exit" or a dismissed sheet matches neither branch and does
        /// nothing.
        /// </summary>
        async void Language_Clicked()
        {
            try
            {
                string action = await DisplayActionSheet(App._resourceApp.GetString("Lang"), "Exit", null,
                "English", "Arabic");

                if (action == "English")
                {
                    // The language is stored before ChangeLang asks about exiting, and it is read
                    // on the next start.
                    Settings.language = "en-US";
                    ChangeLang();
                }
                if (action == "Arabic")
                {
                    Settings.language = "ar";
                    ChangeLang();
                }
            }
            catch (Exception ee)
            {
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ee.Message, App._resourceApp.GetString("ok"));
            }
        }
        string EnglishDesc => "Hi...\r\n" +
            "\r\n" +
            "I'm using Smart Accountant app to manage my bussiness ,personal accounts, expenses and \r\ndebits with many features .\r\n" +
            "Easy, flexible and adaptable as needed, does not require accounting experience.\r\n" +
            "\r\n" +
            "Download now!\r\n" +
            "\r\n" +
            "Google Play: \r\n" +
            "http://play.google.com/store/apps/details?id=com.companyname.SmartAccount\r\n" +
            "Apple Store :\r\nitms-apps://itunes.apple.com/app/id1512487746";
        string ArabicDesc => "مرحبا....\r\n" +
                "إني أستخدم تطبيق: \r\n" +
            "Smart Accountant \r\n" +
            "(المحاسب الذكي)\r\n" +
            "لإدارة الحسابات والمصروفات والديون التجارية والشخصية بميزات وخصائص عديدة.\r\n" +
            "سهل ومرن وقابل للتكييف حسب الحاجة ولا يتطلب خبرة محاسبية.\r\n" +
            "حمله الآن !\r\n" +
            "Google Play:\r\n " +
            "http://play.google.com/store/apps/details?id=com.companyname.SmartAccount\r\n" +
            "Apple Store :\r\n"+
            "http://Apps.apple.com/app/id1512487746";

        /// <summary>
        /// English is chosen when the language is "en-US", or when no language is stored and the
        /// device flows left to right. For example, with no stored language and a right-to-left
        /// device the Arabic text is returned.
        /// </summary>
        public string GetDesc
        {
            get
            {
             
                    var s = (string.IsNullOrEmpty(Settings.language) && Device.FlowDirection == FlowDirection.LeftToRight) || (Settings.language == "en-US") ? EnglishDesc : ArabicDesc;
                    return s;
            }
        }


        /// <summary>
        /// Tablets use the Xamarin.Essentials share sheet and other devices use the platform IShare
        /// service; any exception is ignored.
        /// </summary>
        async void Share_Clicked()
        {
            try
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    await Xamarin.Essentials.Share.RequestAsync(new Xamarin.Essentials.ShareTextRequest
                    {
                        Text = GetDesc
                    });
                }
                else
                    await DependencyService.Get<IShare>().Show(App._resourceApp.GetString("ApplicationName"), GetDesc, null);
            }
            catch
            {
            }


        }
    }
}
