/*
 * Shows a login page that works in two modes, chosen once in the constructor from
 * Setting.Settings.IsUserPassSet. The first-run mode collects an email, a password and its
 * confirmation. The normal mode asks only for the password. Save_Clicked checks the fields for the
 * current mode, saves settings on first run, and raises LoginSucceeded when the input passes. The
 * other buttons open a password-change popup, request a password email through a dependency
 * service, or open help.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PopupPage = Rg.Plugins.Popup.Pages.PopupPage;

namespace SmartAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
     
        /// <summary>
        /// Raised through OnLoginSucceeded after a valid first-run setup or a matching password.
        /// </summary>
        public event EventHandler  LoginSucceeded;
        public event EventHandler Logout;

        private void OnLoginSucceeded()
        {
            LoginSucceeded?.Invoke(this, EventArgs.Empty);
        }
        private void OnLogout()
        {
            Logout?.Invoke(this, EventArgs.Empty);
        }
        public Login()
        {
            InitializeComponent();
            try
            {
                // One scaled size is applied to each listed control. If getting or applying it
                // throws, the remaining controls keep their default sizes and an alert shows the
                // message.
                var tamFuente = Sender.Sender.GetScaledFontSize();
                lblLogin.FontSize = tamFuente;
                _Email.FontSize = tamFuente;
                AccessPwd.FontSize = tamFuente;
                _PassConf.FontSize = tamFuente;
                btn.FontSize = tamFuente;
                btnChgPwd.FontSize = tamFuente;
                btnRmbrPwd.FontSize = tamFuente;
                _help.FontSize = tamFuente;
            }
            catch (Exception exception)
            {
                Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), exception.Message, "Ok");
            }

            // Hiding the confirmation entry here switches Save_Clicked into password-check mode,
            // because that method branches on _PassConf.IsVisible and does not reread the setting.
            if (Setting.Settings.IsUserPassSet)
            {
                _PassConf.IsVisible = false;
                _Email.IsVisible = false;
            }
            if (!Setting.Settings.IsUserPassSet)
            {
                // On first run there is no stored password yet, so the heading asks the user to
                // create one and the change and remind buttons are hidden.
                lblLogin.Text= App._resourceApp.GetString("CreatePwd");
                btnChgPwd.IsVisible = false;
                btnRmbrPwd.IsVisible = false;
            }
        }

        private void Save_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (_PassConf.IsVisible)
                {
                    // The checks run in order and stop at the first failure: empty email, then
                    // either password empty, then a mismatch. Each failure shows an alert and
                    // focuses a field, and no event is raised.
                    if (string.IsNullOrEmpty(_Email.Text))
                    {
                        DisplayAlert("Email", App._resourceApp.GetString("emailNote"), App._resourceApp.GetString("ok"));
                        _Email.Focus();
                    }
                   else if (string.IsNullOrEmpty(AccessPwd.Text) || string.IsNullOrEmpty(_PassConf.Text))
                    {
                        DisplayAlert(App._resourceApp.GetString("_Login"), App._resourceApp.GetString("passIN"), App._resourceApp.GetString("ok"));
                        AccessPwd.Focus();
                    }
                    else if (!AccessPwd.Text.Equals(_PassConf.Text))
                    {
                        DisplayAlert(App._resourceApp.GetString("_Login"), App._resourceApp.GetString("mstkPass"), App._resourceApp.GetString("ok"));
                        AccessPwd.Focus();
                    }
                    else
                    {
                        // Both settings are written before the event fires, so handlers see them.
                        // The typed password is passed through getAuth before it is stored.
                        Setting.Settings.SendEmail = _Email.Text;
                        Setting.Settings.UserPass = Sender.SecureEx.getAuth(AccessPwd.Text);
                        OnLoginSucceeded();
                    }
                }
                else
                {

                    // The stored value is passed through DgetAuth and compared with the typed text
                    // using exact, case-sensitive equality. For example, if DgetAuth returns
                    // "abc1", typing "ABC1" is rejected. An empty entry fails before DgetAuth is
                    // called.
                    if (string.IsNullOrEmpty(AccessPwd.Text) || !AccessPwd.Text.Equals( Sender.SecureEx.DgetAuth(Setting.Settings.UserPass)))
                    {
                        DisplayAlert(App._resourceApp.GetString("_Login"), App._resourceApp.GetString("errorPass"), App._resourceApp.GetString("ok"));
                        AccessPwd.Focus();
                        return;
                    }

                    OnLoginSucceeded();
                }
            }
            catch (Exception exception)
            {
                // Any exception raised while checking input or saving is shown as an alert on the
                // app's main page.
                Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), exception.Message, "Ok");
            }
        }

        private async void ChgPass_Clicked(object sender, EventArgs e)
        {
            // This button is hidden on first run, so the popup only opens once a password exists.
            await PopupNavigation.Instance.PushAsync(new ChgPwd());
        }

        private void RmbrPass_Clicked(object sender, EventArgs e)
        {
            try
            {
                DependencyService.Get<ISALocHelper>().SendPwdEmail();
              
            }
            catch (Exception )
            {
                // Any failure in the call above is reported with the connection-error text, not
                // the exception's own message.
                Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), App._resourceApp.GetString("errorConn"), App._resourceApp.GetString("ok"));

            }
        }

        private void Question_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The push is not awaited, and exceptions thrown while starting it are ignored
                // with no alert.
                PopupNavigation.Instance.PushAsync(new HelpPage(2));
               

            }
            catch (Exception)
            {

            }
        }
    }
}
