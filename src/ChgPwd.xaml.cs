/*
 * A popup page that lets the user change their password. The send handler checks the entered
 * fields, hands the new password to a PwdMngr request and then closes the popup. The shared
 * Settings.Check flag stays "OK" while the page is shown and is set to "NO" once it is done.
 */
using SmartAccount.Sender;
using Rg.Plugins.Popup.Services;
using System;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartAccount.Setting;

namespace SmartAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChgPwd : Rg.Plugins.Popup.Pages.PopupPage
    {
        public ChgPwd()
        {
            InitializeComponent();
            double fontsize = Sender.Sender.GetScaledFontSize();
            lbl1.FontSize = fontsize;
            Oldpwd.FontSize = fontsize;
            Newpwd.FontSize = fontsize;
            Newpwdcmfd.FontSize = fontsize;
         
            btn.FontSize = fontsize;
            // Both the send path and OnDisappearing set this flag back to "NO".
            Settings.Check = "OK";
        }
        async void Sendbtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The checks run in order: old password, new password, then confirmation. The
                // first one that fails shows its alert, focuses that entry and returns, so no
                // request is built.
                if (string.IsNullOrEmpty(Oldpwd.Text) || !Oldpwd.Text.Equals(SecureEx.DgetAuth(Settings.UserPass)))
                {
                    await DisplayAlert(App._resourceApp.GetString("chPass"), App._resourceApp.GetString("errorPass"), App._resourceApp.GetString("ok"));
                    Oldpwd.Focus();
                    return;
                }
                if (string.IsNullOrEmpty(Newpwd.Text))
                {
                    await DisplayAlert(App._resourceApp.GetString("chPass"), App._resourceApp.GetString("passIN"), App._resourceApp.GetString("ok"));
                    Newpwd.Focus();
                    return;
                }
                if (string.IsNullOrEmpty(Newpwdcmfd.Text) || !Newpwdcmfd.Text.Equals(Newpwd.Text))
                {
                    await DisplayAlert(App._resourceApp.GetString("chPass"), App._resourceApp.GetString("mstkPass"), App._resourceApp.GetString("ok"));
                    Newpwdcmfd.Focus();
                    return;
                }

                   // The success alert is shown whenever controlMgr returns without throwing. Any
                   // exception from here or from the checks goes to the catch and is shown with
                   // its message.
                   PwdMngr pwd = new PwdMngr();
                    pwd.setCommand = "pwd";
                    pwd.setserviceId = "CHGPWD";
                    pwd.setnewpassword = Newpwd.Text;
                    pwd.controlMgr();
                Settings.Check = "NO";
                await DisplayAlert(App._resourceApp.GetString("chPass"), App._resourceApp.GetString("Success"), App._resourceApp.GetString("ok"));
                await PopupNavigation.Instance.PopAsync();
            }
            catch(Exception ex)
            {
                await DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Resets the flag however the popup closes, including when it is dismissed without
            // sending.
            Settings.Check = "NO";
        }
    }
}
