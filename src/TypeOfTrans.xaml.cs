/*
 * Shows a popup where the user picks one of two transaction kinds with a pair of image radio
 * buttons, then opens an AddTran popup with the stored balance, a type code and the account name.
 * Settings.Check is set to "OK" while this page is showing and back to "NO" when it disappears or
 * when AddTran reports a cancel. When AddTran reports success, its trprocess is copied into
 * _TrProcess and SavedSucceededd is raised so the opener can read the result.
 */
namespace SmartAccount {
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class TypeOfTrans : global::Rg.Plugins.Popup.Pages.PopupPage {
        
        /// <summary>
        /// radio and radio1 mirror the two images; the constructor and tap handlers keep exactly
        /// one of them true.
        /// </summary>
        private bool radio;
        
        private bool radio1;
        
        private string AccName;
        
        private decimal _AccBalance;
        
        public global::SmartAccount.Models.Trprocess _TrProcess;
        
        /// <summary>
        /// Handles AddTran's cancel by clearing the shared flag and showing tt again, which
        /// Save_Clicked hid before pushing AddTran.
        /// </summary>
        private void SavedCanceleded(object sender, System.EventArgs e) {
            global::SmartAccount.Setting.Settings.Check = "NO";
            this.tt.IsVisible = true;
        }
        
        public event System.EventHandler SavedSucceededd;
        void OnSavedDone() {
            if ((this.SavedSucceededd != null)) {
                this.SavedSucceededd(this, System.EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// The sender must be the AddTran that Save_Clicked subscribed to; a failed cast is shown
        /// as an alert instead of propagating.
        /// </summary>
        private async void SavedSucceeded(object sender, System.EventArgs e) {
            try {
                global::SmartAccount.AddTran uc = ((global::SmartAccount.AddTran)(sender));
                this._TrProcess = null;
                this._TrProcess = uc.trprocess;
                this.OnSavedDone();
            } catch (System.Exception ex) {
                await global::Xamarin.Forms.Application.Current.MainPage.DisplayAlert(global::SmartAccount.App._resourceApp.GetString("error"), ex.Message, global::SmartAccount.App._resourceApp.GetString("ok"));
            }
        }
        
        public TypeOfTrans(decimal AccBalance, string accName) {
            this.InitializeComponent();
            double fontsize = global::SmartAccount.Sender.Sender.GetScaledFontSize();
            this.btn1.FontSize = fontsize;
            this.Loan.FontSize = fontsize;
            this.Cash.FontSize = fontsize;
            this.AccName = accName;
            // The first option starts selected, so Save_Clicked always finds one flag set.
            this.radio = true;
            this._AccBalance = AccBalance;
            global::Xamarin.Forms.TapGestureRecognizer tapGestureRecognizer = new global::Xamarin.Forms.TapGestureRecognizer();
            this.foto.GestureRecognizers.Add(tapGestureRecognizer);
            tapGestureRecognizer.Tapped += ((s, e) => {
                this.radio = true;
                this.foto.Source = "radiobuttonchecked.png";
                // The other image is only reset when its flag was set, so tapping an option that
                // is already checked changes nothing.
                if (this.radio1.Equals(true)) {
                    this.foto1.Source = "radiobuttonunchecked.png";
                    this.radio1 = false;
                }
            });
            global::Xamarin.Forms.TapGestureRecognizer tapGestureRecognizer1 = new global::Xamarin.Forms.TapGestureRecognizer();
            this.foto1.GestureRecognizers.Add(tapGestureRecognizer1);
            tapGestureRecognizer1.Tapped += ((s, e) => {
                this.radio1 = true;
                this.foto1.Source = "radiobuttonchecked.png";
                if (this.radio.Equals(true)) {
                    this.foto.Source = "radiobuttonunchecked.png";
                    this.radio = false;
                }
            });
        }
        
        protected override void OnDisappearing() {
            base.OnDisappearing();
            global::SmartAccount.Setting.Settings.Check = "NO";
        }
        
        protected override void OnAppearing() {
            base.OnAppearing();
            global::SmartAccount.Setting.Settings.Check = "OK";
        }
        
        private async void Save_Clicked(object sender, System.EventArgs e) {
            try {
                // radio maps to type 2 and radio1 to type 3. Because exactly one flag is true, the
                // initial 0 is always overwritten.
                int type = 0;
                if (this.radio) {
                    type = 2;
                }
                if (this.radio1) {
                    type = 3;
                }
                global::SmartAccount.AddTran AddT = new global::SmartAccount.AddTran(this._AccBalance, type, this.AccName);
                AddT.SavedSucceeded += this.SavedSucceeded;
                AddT.SavedCanceled += this.SavedCanceleded;
                // tt stays hidden while AddTran is open and is made visible again only in
                // SavedCanceleded.
                this.tt.IsVisible = false;
                await global::Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(AddT);
            } catch (System.Exception ex) {
                await global::Xamarin.Forms.Application.Current.MainPage.DisplayAlert("خطأ", ex.Message, "موافق");
            }
        }
    }
}
