/*
 * Shows one user's transactions in one currency and lets the user edit them, sort them, share them
 * and manage the account. The constructor starts loading the user in the background and wires
 * every header and icon to a tap handler. Selecting a row opens an EditTran or EditTransfer popup,
 * chosen by the row's To and From values. When the popup raises EditedSucceeded, the row in
 * transactionList is replaced or removed and Update re-runs OnAppearing to refresh the page.
 * Settings.Check gates row selection and the hardware back button: "NO" allows both, and "OK"
 * blocks back.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartAccount.Sender;
using System.Collections.ObjectModel;
using Rg.Plugins.Popup.Services;
using SmartAccount.Models;
using SmartAccount.Setting;
using SmartAccount.Call;

namespace SmartAccount

{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DoTransaction : ContentPage
    {
        private User _TrUser { set; get; }
        private User _User { set; get; }
        private Currency currency;
        /// <summary>
        /// Pending database loads. The constructor starts _user and, outside basic mode, _truser,
        /// and Update starts _user again.
        /// </summary>
        Task<User> _user;
        Task<User> _truser;
        Task<Currency> _currency;
        private Transaction _Transaction { set; get; }
        private Transaction _TrTr { set; get; }
        /// <summary>
        /// The row last selected in the list. list_ItemSelected sets it and _EditedSucceeded swaps
        /// it for the reloaded copy after an edit.
        /// </summary>
        Transaction checkT;
        private int _CurrId;
        private int userId;
        private String _Desc;
        private ObservableCollection<Transaction> transactionList;
        Boolean check, check1;
        Boolean IsFirstLogin;
        /// <summary>
        /// Toggle flags for the sort headers, all starting false. The first tap on the date header
        /// sorts newest first, while the first tap on debit or credit sorts ascending.
        /// </summary>
        Boolean SortDate;
        Boolean SortD, SortC;
        private Account CurrentAccTR, CurrentAcc;

        /// <summary>
        /// Handles a save from a Transfer popup. A sender of another type makes the cast throw, and
        /// the error is shown as an alert.
        /// </summary>
        private void SavedSucceeded(object sender, EventArgs e)
        {
            try
            {
                Transfer redf = (Transfer)sender;
                if (redf.newCurr)
                {
                    updateCurr();
                }
                Add_Clicked(redf.trprocess);
            }
            catch (Exception ex)
            {
                Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }

        /// <summary>
        /// Handles EditedSucceeded from either edit popup. A deleted value of "OK" means the row
        /// was removed, and anything else means it was changed.
        /// </summary>
        void _EditedSucceeded(object sender, EventArgs e)
        {
            try
            {
                // If the sender is neither popup type, deleted stays empty and the changed-row
                // path below is taken.
                string deleted = string.Empty;
                var reds = sender as EditTran;
                if (reds != null)
                {
                    deleted = reds.deleted;
                }
                else
                {
                    var redf = sender as EditTransfer;
                    if (redf != null)
                    {
                        deleted = redf.deleted;
                    }
                }
                if (checkT != null)
                {
                    // checkT is the row opened in the edit popup, or the copy put back in its place
                    // by an earlier event of the same popup; the removal below relies on it still
                    // being an element of transactionList.
                    int ind = transactionList.IndexOf(checkT);
                    transactionList.RemoveAt(ind);
                    if (deleted != "OK")
                    {
                        // Reloads the edited row by Id, blocking on the task, and inserts it at
                        // the old index so the row keeps its place; checkT then points at the new
                        // object.
                        Transaction trr = new SARepository<Transaction>(App.Database).GetAsync(t => t.Id == checkT.Id).Result;
                        transactionList.Insert(ind, trr);
                        checkT = trr;
                    }
                    if (deleted == "OK")
                    {
                        // When the last row was deleted, the page resets Check and pops back, and
                        // Update still runs afterwards.
                        if (transactionList.Count == 0)
                        {
                            Settings.Check = "NO";
                            Navigation.PopAsync();
                        }
                        // Passing "OK" lets Update also pop the page when the user has no
                        // transactions left.
                        Update(deleted);
                    }
                    else { Update(); }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// _currncy0 must be a Currency, or the cast below throws. The user loads are started here
        /// but not awaited.
        /// </summary>
        public DoTransaction(Object _currncy0, int userid)
        {
            InitializeComponent();
            // Each row's view is built by CreateTransactionCell.
            list.ItemTemplate = new DataTemplate(CreateTransactionCell);
            IsFirstLogin = true;
            lblBalance.FlowDirection = GetDirection._GetDirectionD;
            currbal.FlowDirection = GetDirection._GetDirectionD;
            transactionList = new ObservableCollection<Transaction>();
            currbal.Text = App._resourceApp.GetString("Bal") + " : ";
            _isBusy.IsRunning = true;
            _isBusy.IsVisible = true;
            double FontSize = Sender.Sender.GetScaledFontSize();
            btnTr.FontSize = FontSize;
            btnAdd.FontSize = FontSize;
            lbl1.FontSize = FontSize;
            lbl2.FontSize = FontSize; lbl3.FontSize = FontSize;
            lbl4.FontSize = FontSize;
            _TrBal.FontSize = FontSize;
            // Basic mode hides AnAccount and keeps Lock0. Otherwise Lock0 is hidden.
            if (Settings.IsBasic)
            {
                AnAccount.IsVisible = false;
                _TrBal.TextColor = Color.White;
            }
            else
            {
                Lock0.IsVisible = false;
            }
            currency = (Currency)_currncy0;
            _CurrId = currency.Id;
            userId = userid;
            // The user with Id 1 is loaded only outside basic mode; in that mode list_ItemSelected
            // also needs CurrentAccTR before it opens the editor.
            if (!Settings.IsBasic) { _truser = new SARepository<User>(App.Database).GetWithChildAsync(1); }
            _user = new SARepository<User>(App.Database).GetWithChildAsync(userId);
            check = false;
            check1 = true;
            _Desc = currency.Desc;
            // "NO" enables row selection and lets OnBackButtonPressed allow the back navigation.
            SmartAccount.Setting.Settings.Check = "NO";
            list.SeparatorColor = Xamarin.Forms.Color.Green;
            list.HeightRequest = 300;
            // Each header or icon gets its own TapGestureRecognizer attached to one handler.
            TapGestureRecognizer onLabelPress = new TapGestureRecognizer();
            Datesort.GestureRecognizers.Add(onLabelPress);
            onLabelPress.Tapped += Datesort_Tabbed;

            TapGestureRecognizer csortPress = new TapGestureRecognizer();
            Csort.GestureRecognizers.Add(csortPress);
            csortPress.Tapped += Csort_Tabbed;

            TapGestureRecognizer dsortPress = new TapGestureRecognizer();
            Dsort.GestureRecognizers.Add(dsortPress);
            dsortPress.Tapped += Dsort_Tabbed;

            TapGestureRecognizer longdelete = new TapGestureRecognizer();
            DeleteAcc.GestureRecognizers.Add(longdelete);
            longdelete.Tapped += Delete_Activated;

            TapGestureRecognizer longedit = new TapGestureRecognizer();
            Editacc.GestureRecognizers.Add(longedit);
            longedit.Tapped += Edit_Activated;



            TapGestureRecognizer mBackPress = new TapGestureRecognizer();
            MBack.GestureRecognizers.Add(mBackPress);
            mBackPress.Tapped += MBack_Clicked;

            TapGestureRecognizer pdfPress = new TapGestureRecognizer();
            _Pdf.GestureRecognizers.Add(pdfPress);
            pdfPress.Tapped += Pdf_Clicked;

            TapGestureRecognizer exclPress = new TapGestureRecognizer();
            ExcelFile.GestureRecognizers.Add(exclPress);
            exclPress.Tapped += Excel_Clicked;

            TapGestureRecognizer quesPress = new TapGestureRecognizer();
            Question.GestureRecognizers.Add(quesPress);
            quesPress.Tapped += Question_Clicked;

            TapGestureRecognizer homePress = new TapGestureRecognizer();
            Home.GestureRecognizers.Add(homePress);
            // Going home clears App.isRunning and Check before popping to the root page. Any
            // navigation error is ignored.
            homePress.Tapped += async (s, e) =>
            {
                try
                {
                    App.isRunning = false;
                    Settings.Check = "NO";
                    await Navigation.PopToRootAsync();
                }
                catch
                { }
            };

            TapGestureRecognizer smsPress = new TapGestureRecognizer();
            SMS.GestureRecognizers.Add(smsPress);
            smsPress.Tapped += sms_Clicked;
            TapGestureRecognizer reportPress = new TapGestureRecognizer();
            fstanding.GestureRecognizers.Add(reportPress);
            // Print ignores its arguments, so null is passed for both.
            reportPress.Tapped += (s, e) =>
            {
                Print(null, null);
            };

            TapGestureRecognizer callPress = new TapGestureRecognizer();
            _callP.GestureRecognizers.Add(callPress);
            callPress.Tapped += (s, e) =>
            {
                check1 = true;
                // Dials the phone number of the user loaded for this page.
                SmartAccount.Call.Call.MakeCall(_User.Phone);
            };
            TapGestureRecognizer refreshPress = new TapGestureRecognizer();
            Lock0.GestureRecognizers.Add(refreshPress);
            refreshPress.Tapped += CloseAcc;

            TapGestureRecognizer refreshPress1 = new TapGestureRecognizer();
            Lock1.GestureRecognizers.Add(refreshPress1);
            refreshPress1.Tapped += CloseAcc;

            TapGestureRecognizer whatsPress = new TapGestureRecognizer();
            _callW.GestureRecognizers.Add(whatsPress);
            // Shares the statement by WhatsApp. With an empty list it only shows a no-data alert.
            whatsPress.Tapped += async (s, e) =>
            {
                try
                {
                    check1 = true;
                    string message = string.Empty;
                    if (transactionList.Count == 0)
                    {
                        await DisplayAlert(
                            App._resourceApp.GetString("_Trans"),
                            App._resourceApp.GetString("noData"),
                            App._resourceApp.GetString("ok"));
                        return;
                    }
                    // Choosing Exit or dismissing the sheet matches neither option below, so
                    // nothing is sent.
                    string ok = await DisplayActionSheet(App._resourceApp.GetString("_Trans"), App._resourceApp.GetString("Exit"), null, new string[] { "Online", "Offline" });
                    if (ok == "Online")
                    {
                        foreach (Transaction add in transactionList)
                        {
                            // Each row adds its date as eight digits (year, month, day), the debit
                            // and credit in App.AmtFormat, and the note, with "//." and a newline
                            // between rows.
                            message += string.Format(App._resourceApp.GetString("Date") + " :" + add.TranDate.ToString("yyyyMMdd") + " / " + App._resourceApp.GetString("onYou")
                            + " : " + string.Format(App.AmtFormat, add.Debit) + " / " + App._resourceApp.GetString("Yours") + " : " +
                             string.Format(App.AmtFormat, add.Credit) + " / " + App._resourceApp.GetString("Details") + " : " + add.Note + "//.\n-", System.Array.Empty<object>());
                        }
                        // The Online path sends through the platform ISALocHelper service. The
                        // text starts with the balance label, the formatted CurrentAcc balance and
                        // the currency description.
                        Xamarin.Forms.DependencyService.Get<ISALocHelper>().smsWhatsapp(null, _User.Phone, currbal.Text +
                        string.Format(App.AmtFormat, CurrentAcc.AccBalance) + " " + _Desc + "/" + message);
                    }
                    if (ok == "Offline")
                    {
                        foreach (Transaction add in transactionList)
                        {
                            message += string.Format(App._resourceApp.GetString("Date") + " :" + add.TranDate.ToString("yyyyMMdd") + " / " + App._resourceApp.GetString("onYou")
                            + " : " + string.Format(App.AmtFormat, add.Debit) + " / " + App._resourceApp.GetString("Yours") + " : " + string.Format(App.AmtFormat, add.Credit) +
                            " / " + App._resourceApp.GetString("Details") + " : " + add.Note + "//.\n-", System.Array.Empty<object>());
                        }
                        // The Offline path sends the same text through Call.WAppCall.
                        SmartAccount.Call.Call.WAppCall(_User.Phone,
                            currbal.Text + string.Format(App.AmtFormat, CurrentAcc.AccBalance) + " " + _Desc + "/" + message);
                    }
                }
                catch (Exception add)
                {
                    await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), add.Message, App._resourceApp.GetString("ok"));
                }
            };
        }

        private void FStanding()
        {
            // Opens SOptions with mode 1 and binds it to an FStandnig built from the loaded user's
            // name, Id, group name and address.
            Navigation.PushAsync(new SOptions(1) { BindingContext = new FStandnig { AccName = _User.Name, userId = _User.Id, userGroup = _User.UserGroup.Name, Address = this._User.Address } });
        }

        private void Report()
        {
            // The query task is passed to Report without awaiting it. It selects every transaction
            // whose UserId is not 0, and this page's user goes along with it.
            var trans = new SARepository<Transaction>(App.Database).GetAllWhereChildAsync(a => a.UserId != 0);
            Navigation.PushAsync(new Report(trans, this._User));
        }

        //Print transaction details
        private async void Print(object sender, EventArgs e)
        {
            // The chosen text is compared with the localized labels, so both options and cases
            // follow the current resource strings. Exit or dismissing the sheet matches no case.
            string act = await DisplayActionSheet(App._resourceApp.GetString("Rprt"), App._resourceApp.GetString("Exit"), null, new string[] { App._resourceApp.GetString("statacc"),
            App._resourceApp.GetString("FStanding") });
            switch (act)
            {
                case var value when value == App._resourceApp.GetString("statacc"):
                    Report();
                    break;
                case var value when value == App._resourceApp.GetString("FStanding"):
                    FStanding();
                    break;
            }
        }

        //Update page
        void Update(string delete = null)
        {
            try
            {
                check1 = true;
                _user = new SARepository<User>(App.Database).GetWithChildAsync(userId);
                SmartAccount.Setting.Settings.Check = "NO";
                // _User still holds the user from the earlier load, because the new _user task has
                // not been awaited here.
                if (_User.Transactions.Count == 0 && delete == "OK")
                {
                    Navigation.PopAsync();
                }
                // Calls OnAppearing directly to run the page's refresh again.
                OnAppearing();
            }
            catch (Exception add)
            {
                Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), add.Message, App._resourceApp.GetString("ok"));
            }
        }

        //Go back to the previous page
        private void MBack_Clicked(object sender, EventArgs e)
        {
            SmartAccount.Setting.Settings.Check = "NO";
            Navigation.PopAsync();
        }

        //Sort list by date asc and desc
        private void Datesort_Tabbed(object sender, System.EventArgs e)
        {
            // ItemsSource becomes a sorted LINQ view of transactionList. The collection itself
            // keeps its order, so the index-based replace in _EditedSucceeded works on the
            // unsorted collection.
            if (SortDate)
            {

                list.ItemsSource = transactionList.OrderBy(a => a.TranDate);
                SortDate = false;
            }
            else
            {
                list.ItemsSource = transactionList.OrderByDescending(a => a.TranDate);
                SortDate = true;
            }
        }

        //Sort by debit
        private void Dsort_Tabbed(object sender, System.EventArgs e)
        {
            // The first tap sorts debit ascending, and the next tap sorts it descending.
            if (SortD)
            {

                list.ItemsSource = transactionList.OrderByDescending(a => a.Debit);
                SortD = false;
            }
            else
            {
                list.ItemsSource = transactionList.OrderBy(a => a.Debit);
                SortD = true;
            }
        }

        //Sort by credit
        private void Csort_Tabbed(object sender, System.EventArgs e)
        {
            // Same toggle as the debit sort, applied to credit.
            if (SortC)
            {

                list.ItemsSource = transactionList.OrderByDescending(a => a.Credit);
                SortC = false;
            }
            else
            {
                list.ItemsSource = transactionList.OrderBy(a => a.Credit);
                SortC = true;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Returning true blocks the hardware back button while Check is "OK".
        /// </summary>
        protected override bool OnBackButtonPressed() { if (Settings.Check == "OK") { return true; } else { return false; } }

        /// <summary>
        /// Clearing SelectedItem below raises this event again with a null item, and the guard
        /// ignores it.
        /// </summary>
        private void list_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (Settings.Check == "NO" && e.SelectedItem != null)
            {
                try
                {
                    checkT = null;
                    checkT = e.SelectedItem as Transaction;
                    // Rows with To and From both 0, or both 3, are ordinary entries edited in
                    // EditTran. Any other pair is a transfer and opens EditTransfer.
                    if (checkT.To == 0 && checkT.From == 0)
                    {
                        if (!Settings.IsBasic)
                        {
                            // Outside basic mode the editor opens only when both accounts and the
                            // user are already loaded. Otherwise the tap does nothing except clear
                            // the selection.
                            if (CurrentAccTR != null && CurrentAcc != null && _User != null)
                            {
                                var redf = new EditTran(currency.Id, _Desc, _User);
                                redf.BindingContext = (e.SelectedItem as Transaction);
                                redf.EditedSucceeded += _EditedSucceeded;
                                PopupNavigation.Instance.PushAsync(redf, true);
                            }
                        }
                        else
                        {
                            if (CurrentAcc != null && _User != null)
                            {
                                var redf = new EditTran(currency.Id, _Desc, _User);
                                redf.BindingContext = (e.SelectedItem as Transaction);
                                redf.EditedSucceeded += _EditedSucceeded;
                                PopupNavigation.Instance.PushAsync(redf, true);
                            }
                        }
                        (sender as ListView).SelectedItem = null;
                    }
                    else
                     if (checkT.To == 3 && checkT.From == 3)
                    {
                        // In this branch the selection is cleared only when the popup actually
                        // opens.
                        if (CurrentAcc != null && _User != null)
                        {
                            var redf = new EditTran(currency.Id, _Desc, _User);
                            redf.BindingContext = (e.SelectedItem as Transaction);
                            redf.EditedSucceeded += _EditedSucceeded;
                            PopupNavigation.Instance.PushAsync(redf, true);
                            (sender as ListView).SelectedItem = null;
                        }
                    }
                    else
                    {
                        // The transfer editor opens without checking that the accounts are loaded.
                        var redf = new EditTransfer(currency.Id, _Desc, _User);
                        redf.BindingContext = (e.SelectedItem as Transaction);
                        redf.EditedSucceeded += _EditedSucceeded;
                        PopupNavigation.Instance.PushAsync(redf, true);
                        (sender as ListView).SelectedItem = null;
                    }
                }
                catch (Exception ex)
                {
                    Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
                }
            }
        }

        /// <summary>
        /// Pops the page only when ItemLongPress, which is awaited with the loaded user, reports
        /// true.
        /// </summary>
        private async void CloseAcc(object sender, EventArgs e)
        {
            if (await SmartAccount.Models.ViewModel.ItemLongPress(_User))
                await Navigation.PopAsync();
        }

        /// <summary>
        /// Guards Delete_Activated against a second tap while its confirmation dialog is open. The
        /// flag is cleared as soon as the dialog is answered.
        /// </summary>
        bool isRunning;
        private void Delete_Activated(object sender, System.EventArgs e)
        {
            if (isRunning)
                return;
            isRunning = true;
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    bool confirmed = await DisplayAlert(
                       App._resourceApp.GetString("Alert"), _User.Name + App._resourceApp.GetString("delacc"),
                       App._resourceApp.GetString("ok"), App._resourceApp.GetString("NO"));
                    isRunning = false;
                    if (confirmed)
                    {
                        // Any account with a non-zero balance stops the deletion, shows the
                        // accNote alert and leaves the user in place.
                        foreach (var Acc in _User.Accounts)
                        {
                            if (Acc.AccBalance != 0)
                            {
                                await DisplayAlert(
                                App._resourceApp.GetString("Alert"),
                                App._resourceApp.GetString("accNote"),
                           App._resourceApp.GetString("ok"));

                                return;
                            }
                        }
                        // Blocks until the user record is deleted, then leaves the page.
                        new SARepository<User>(App.Database).DelAsyncrec(_User).Wait();
                        await Navigation.PopAsync();
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert(
                        App._resourceApp.GetString("error"), ex.Message,
                        App._resourceApp.GetString("ok"));
                }
            });
        }

        /// <summary>
        /// Sends the balance, formatted with App.AmtFormat, to the user's phone, followed by a
        /// space and the currency description.
        /// </summary>
        private void sms_Clicked(object sender, System.EventArgs e)
        {
            check1 = true;
            SmartAccount.Call.Call.SendSMS(string.Format(
                App.AmtFormat, CurrentAcc.AccBalance), _User.Phone, " " + _Desc);
        }

    }
}
