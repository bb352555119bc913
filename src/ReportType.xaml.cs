/*
 * A popup page that offers two mutually exclusive image-based choices and a save button that
 * raises GetReport and then closes the popup. The constructor starts a database query for
 * transactions whose UserId is nonzero and stores the unawaited task in TranList for subscribers
 * to read. The fields radio and radio1 record which image is checked, and the first one starts
 * checked. A shared isRunning flag drops taps and saves that arrive while another one is being
 * handled. When the page appears or disappears, it sets a global Check setting to "OK" or "NO".
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SmartAccount.Models;
using SmartAccount.Sender;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportType : PopupPage
    {
        bool isRunning;
        /// <summary>
        /// The task is not awaited here, so callers must await it to get the list, which may still
        /// be loading when GetReport fires.
        /// </summary>
        public System.Threading.Tasks.Task<List<Transaction>> TranList;
        public event EventHandler GetReport;
        protected void OnClicked()
        {
            GetReport?.Invoke(this, EventArgs.Empty);
        }
        public bool radio;
        public bool radio1;

        public ReportType()
        {
            InitializeComponent();
            TranList = new SARepository<Transaction>(App.Database).GetAllWhereChildAsync(a => a.UserId != 0);
            double Fontsize = Sender.Sender.GetScaledFontSize();
            btn1.FontSize = Fontsize;
            Loan.FontSize = Fontsize;
            Cash.FontSize = Fontsize;

            // The first option starts selected, so exactly one of radio and radio1 is true before
            // any tap.
            radio = true;
            var pHandRTapGestureRecognizer = new TapGestureRecognizer();
            foto.GestureRecognizers.Add(pHandRTapGestureRecognizer);
            pHandRTapGestureRecognizer.Tapped += (s, e) =>
            {
                if (isRunning)
                {
                    return;
                }
                isRunning = true;
                radio = true;
                foto.Source = "radiobuttonchecked.png";
                // Clearing the other flag and image keeps the pair mutually exclusive, and tapping
                // an option that is already checked leaves it checked.
                if (radio1.Equals(true))
                {
                    foto1.Source = "radiobuttonunchecked.png";
                    radio1 = false;
                }
                isRunning = false;

            };
            var t1 = new TapGestureRecognizer();
            foto1.GestureRecognizers.Add(t1);
            t1.Tapped += (s, e) =>
            {
                if (isRunning)
                {
                    return;
                }
                isRunning = true;
                radio1 = true;
                foto1.Source = "radiobuttonchecked.png";


                if (radio.Equals(true))
                {
                    foto.Source = "radiobuttonunchecked.png";
                    radio = false;
                }
                isRunning = false;

            };

        }
        protected override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
                Setting.Settings.Check = "NO";
               
            }
            catch { }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Setting.Settings.Check = "OK";
           
        }
        async void Save_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (isRunning)
                {
                    return;
                }
                isRunning = true;
                // Subscribers are notified before the popup closes, so they can read radio, radio1
                // and TranList while the page is still on the stack.
                OnClicked();
                await PopupNavigation.Instance.PopAsync();
               
                isRunning = false;
            }
            catch
            {
                
            }
         
        }
    }
}
