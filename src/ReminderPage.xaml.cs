/*
 * Popup page with two modes, chosen by VNO. When VNO is zero it asks for an activation code and
 * compares it with a value built from the device identifier. Otherwise it loads the TReminder
 * whose Id equals VNO and lets the user move its date or delete it. OnAppearing sets up the
 * controls for each mode. The save and delete handlers share App.isRunning as a busy flag, set
 * Settings.Check to "NO" before closing, and report results to listeners through two events.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SmartAccount.Models;
using SmartAccount.Setting;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAccount
{
    /// <summary>
    /// Popup to edit or delete a reminder, or to enter the activation code
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReminderPage : PopupPage
    {
        /// <summary>
        /// Stays null in activation mode or when no row matches VNO. Delete_Clicked passes it to
        /// DelAsync without a null check.
        /// </summary>
        private TReminder getReminder;
        /// <summary>
        /// Starts as the construction time and is replaced by each date the picker reports.
        /// </summary>
        public DateTime _TranDate;
        /// <summary>
        /// Zero selects activation mode; any other value is matched against TReminder.Id.
        /// </summary>
        public int VNO;
        public int Balance;

        /// <summary>
        /// Raised when save is pressed and no stored reminder was found.
        /// </summary>
        public event EventHandler SavedSucceeded;
        /// <summary>
        /// Raised after an existing reminder is updated or deleted.
        /// </summary>
        public event EventHandler updateSucceeded;

        private void OnSavedDone()
        {
            SavedSucceeded?.Invoke(this, EventArgs.Empty);
        }

        private void OnupdatedDone()
        {
            updateSucceeded?.Invoke(this, EventArgs.Empty);
        }

        public ReminderPage(int vno)
        {
            InitializeComponent();
            double fontSize = SmartAccount.Sender.Sender.GetScaledFontSize();
            btn.FontSize = fontSize;
            delete.FontSize = fontSize;
            lbl.FontSize = fontSize;
            _TDatePicker.FontSize = fontSize;
            _TranDate = DateTime.Now;
            VNO = vno;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Check stays "OK" while the popup is shown. Clearing isRunning here means a busy
                // flag left set elsewhere does not block this popup's buttons.
                Settings.Check = "OK";
                App.isRunning = false;
                if (VNO == 0)
                {
                    // Activation mode
                    lbl.Text = App._resourceApp.GetString("appActive");
                    _TDatePicker.IsVisible = false;
                    _Note.IsVisible = true;
                    _Note.Placeholder = App._resourceApp.GetString("Serial");
                    delete.IsVisible = false;
                    return;
                }
                // A missing row yields null, which falls through to hiding the delete button.
                getReminder = await new SARepository<TReminder>(App.Database).GetAsync(a => a.Id == VNO);
                if (getReminder != null)
                {
                    _Note.IsVisible = true;
                    // The delete button stays visible, and TSave_Clicked reads that as "a stored
                    // reminder is being edited".
                    BindingContext = getReminder;
                    _TDatePicker.Date = getReminder.Date;
                    return;
                }
                delete.IsVisible = false;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Settings.Check = "NO";
        }

        private async void TSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Guards against a second tap while an await is still pending. Every exit path
                // below clears the flag again.
                if (App.isRunning)
                    return;
                App.isRunning = true;
                if (VNO == 0)
                {
                    if (string.IsNullOrEmpty(_Note.Text))
                    {
                        App.isRunning = false;
                        return;
                    }
                    // Spaces are stripped before comparing, so "AB CD" is checked as "ABCD".
                    string code = _Note.Text.Replace(" ", string.Empty);
                    if (code.Equals(SmartAccount.Sender.SecureEx.getAuth(DependencyService.Get<ISALocHelper>().GetIdentifier())))
                    {
                        Settings.ActiveApp = code;
                        await DisplayAlert(App._resourceApp.GetString("appActive"), App._resourceApp.GetString("Success"), App._resourceApp.GetString("ok"));
                        // A wrong code only shows a message. The popup still closes afterwards in
                        // both cases.
                        App._Active = false;
                    }
                    else
                    {
                        await DisplayAlert(App._resourceApp.GetString("appActive"), App._resourceApp.GetString("inCode"), App._resourceApp.GetString("ok"));
                    }
                    App.isRunning = false;
                }
                else
                {
                    // The date must be strictly later than now. Picker dates fall at midnight, so
                    // choosing today gives a time at or before now and is rejected, while choosing
                    // tomorrow passes. An untouched picker also fails, because _TranDate was set
                    // when the page was constructed.
                    if (DateTime.Compare(_TranDate, DateTime.Now) <= 0)
                    {
                        await DisplayAlert(App._resourceApp.GetString("Date"), App._resourceApp.GetString("noteDate"), App._resourceApp.GetString("ok"));
                        App.isRunning = false;
                        return;
                    }
                    // A hidden delete button means OnAppearing found no reminder, so the page only
                    // notifies listeners and stores nothing.
                    if (!delete.IsVisible)
                    {
                        OnSavedDone();
                        App.isRunning = false;
                    }
                    else
                    {
                        _TDatePicker.Unfocus();
                        if (string.IsNullOrEmpty(_Note.Text))
                        {
                            await DisplayAlert(App._resourceApp.GetString("dDate"), App._resourceApp.GetString("_Note"), App._resourceApp.GetString("ok"));
                            App.isRunning = false;
                            return;
                        }
                        // Only Date and state are written back. A non-empty _Note is required
                        // first, but its text is not assigned here.
                        getReminder.Date = _TranDate;
                        getReminder.state = 0;
                        await new SARepository<TReminder>(App.Database).UpdateAsync(getReminder);
                        if (Device.RuntimePlatform == "iOS")
                        {
                            DependencyService.Get<ISALocHelper>().TReminder();
                        }
                        App.isRunning = false;
                        await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("dDate"), App._resourceApp.GetString("sucUpdate"), App._resourceApp.GetString("ok"));
                        OnupdatedDone();
                    }
                }
                // Reached by the activation branch and both reminder branches. Early returns skip
                // it and leave the popup open.
                Settings.Check = "NO";
                await PopupNavigation.Instance.PopAsync(true);
            }
            catch (Exception ex)
            {
                // On failure the popup stays open and Settings.Check is left unchanged.
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
                App.isRunning = false;
            }
        }

        private async void Delete_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (App.isRunning)
                    return;
                App.isRunning = true;
                // The update event is raised only after the delete has completed.
                await new SARepository<TReminder>(App.Database).DelAsync(getReminder);
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("Del"), App._resourceApp.GetString("Success"), App._resourceApp.GetString("ok"));
                OnupdatedDone();
                Settings.Check = "NO";
                await PopupNavigation.Instance.PopAsync(true);
                App.isRunning = false;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
                Settings.Check = "NO";
                App.isRunning = false;
            }
        }

        private void _TDatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            // This is the only place the target date changes after construction.
            _TranDate = e.NewDate;
        }
    }
}
