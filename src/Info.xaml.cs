/*
 * Edits a Company_INFO record passed in as the BindingContext in a popup, saves it, and closes the
 * popup. The constructor applies one scaled font size to the page's controls. Settings.Check is
 * set to "OK" while the popup is showing and to "NO" when it is saved, cancelled or hidden.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SmartAccount.Models;
using SmartAccount.Sender;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace SmartAccount
{   
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Info : PopupPage
    {
        public event EventHandler EditedSucceeded;
        private void OnEditedDone()
        {
            // Subscribers are optional, so the null check avoids a NullReferenceException when
            // nobody listens.
            if (EditedSucceeded != null)
            {
                EditedSucceeded(this, EventArgs.Empty);
            }
        }

        public Info()
        {
            InitializeComponent();            
            var FontSize = SmartAccount.Sender.Sender.GetScaledFontSize();
            lbl1.FontSize = FontSize;             
            _AccName.FontSize = FontSize;             
            _PhoneNO.FontSize = FontSize;             
            lbl2.FontSize = FontSize;             
            lbl3.FontSize = FontSize;             
            lbl4.FontSize = FontSize;             
            _Note.FontSize = FontSize;             
            btn1.FontSize = FontSize;             
            btn2.FontSize = FontSize;            
        }           
        protected override void OnDisappearing() { base.OnDisappearing(); SmartAccount.Setting.Settings.Check = "NO"; }
        protected override void OnAppearing() { base.OnAppearing(); SmartAccount.Setting.Settings.Check = "OK"; }

        private async void Update_Clicked(object sender, EventArgs e)
        {
            try
            {
                // A missing or differently typed BindingContext throws here, and the empty catch
                // absorbs it, so the popup simply stays open.
                Company_INFO ic2 = (Company_INFO)this.BindingContext;                
                // A record with a null Name is neither saved nor closed.
                if (ic2.Name != null)
                {
                   // The record is saved under its own Id.
                   await new SARepository<Company_INFO>(App.Database).SaveAsync(ic2.Id, ic2); 
                    SmartAccount.Setting.Settings.Check = "NO";

                    await PopupNavigation.Instance.PopAsync(true);                   
                };
            }
            catch { };
        }
        private async void Cancel_Clicked(object sender, EventArgs e)//To Close PopupPage
        {
            // Cancelling closes the popup without saving any edits.
            SmartAccount.Setting.Settings.Check = "NO";
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
