/*
 * Runs a voucher editing page whose bindings go through a VoucherViewModel built from the voucher
 * type and an optional transaction. Tapping the Reminder element opens a ReminderPage popup for
 * the transaction's voucher number, and when that popup reports a successful save, the page and
 * its formatted date are written back to the view model. Typing a slash in the note text opens a
 * filtered list of FEList entries, and picking one replaces the slash and the text after it with
 * the entry's detail.
 */
using Rg.Plugins.Popup.Services;
using SmartAccount.Models;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VoucherPage : ContentPage
    {
        /// <summary>
        /// Set while a popup push is in progress so repeated taps do not open several reminder
        /// popups; it is cleared once PushAsync returns, not when the popup closes.
        /// </summary>
        bool IsRunning = false;

        void _GetReminder(object sender, System.EventArgs e)
        {
            (BindingContext as VoucherViewModel).GetReminder = sender as ReminderPage;
            (BindingContext as VoucherViewModel).DueDate = (BindingContext as VoucherViewModel).GetReminder._TranDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);
        }
        async void Reminder_Clicked(object sender, System.EventArgs e)
        {
            if (IsRunning)
            {
                return;
            }
            IsRunning = true;
            (BindingContext as VoucherViewModel).GetReminder = null;
            var page = new ReminderPage((BindingContext as VoucherViewModel).Transaction.VoucherNo);
            // _GetReminder runs only if the popup raises SavedSucceeded.
            page.SavedSucceeded += _GetReminder;
            await PopupNavigation.Instance.PushAsync(page, true);
            IsRunning = false;
        }
        public VoucherPage(VoucherType voucherType, Transaction tran = null)
        {
            InitializeComponent();

            BindingContext = new VoucherViewModel(voucherType, tran);

            TapGestureRecognizer gestureRecognizer = new TapGestureRecognizer();
            Reminder.GestureRecognizers.Add(gestureRecognizer);
            gestureRecognizer.Tapped += Reminder_Clicked;
        }

        private void Detail_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {

                if (e.NewTextValue.ToLower().Contains("/"))
                {
                    //If we have last value text or no
                    if (((BindingContext as VoucherViewModel).FEList?.Count ?? 0) > 0)
                    {

                        _ListDetail.IsVisible = e.NewTextValue.Length > 0;
                        //If user enter / first of text will assign the list
                        if (e.NewTextValue.Count() == 1 || e.NewTextValue.Substring(e.NewTextValue.IndexOf("/")).Length == 1)
                        {
                            _ListDetail.ItemsSource = (BindingContext as VoucherViewModel).FEList;
                            return;
                        }
                        //To check if we enter space or no
                        string spaceCheck = e.NewTextValue.Substring(e.NewTextValue.IndexOf("/") + 1);
                        // A space right after the slash is rejected by dropping the last character
                        // of the text.
                        if (spaceCheck?.Substring(0, 1) == " ")
                        {
                            _Note.Text = e.NewTextValue.Remove(e.NewTextValue.Length - 1);
                            return;
                        }
                        //Condition check for if searching test not match the list
                        if ((BindingContext as VoucherViewModel).FEList?.Where(a => a.Name.ToLower().Contains(spaceCheck.ToLower())).Count() == 0)
                        {
                            _ListDetail.IsVisible = false;
                            // With no match, every slash is removed from the text, so later
                            // changes take the no-slash branch until a new slash is typed.
                            _Note.Text = e.NewTextValue.Replace("/", "");
                        }
                        //Normal search
                        else
                        {
                            _ListDetail.ItemsSource = (BindingContext as VoucherViewModel).FEList.Where(a => a.Name.ToLower().Contains(spaceCheck.ToLower()));
                        }
                    }

                }
                else
                {
                    // Without a slash there is nothing to look up, so the list stays hidden.
                    _ListDetail.IsVisible = false;
                }
            }
            catch { }
        }

        private async void Detail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                try
                {
                    var item = e.SelectedItem as FTxtEnterd;
                    // The slash that opened the list and the letters typed after it are replaced.
                    _Note.Text = _Note.Text.Remove(_Note.Text.IndexOf("/")) + item.Detial;
                    _ListDetail.IsVisible = false;
                }
                catch (System.Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
                }
                ((ListView)sender).SelectedItem = null;
            }
        }

        private async void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            // Closes this page, which relies on it having been pushed modally.
            await Navigation.PopModalAsync();
        }
    }
}
