/*
 * A popup that edits or deletes one transfer, the Transaction set as BindingContext, together with
 * its paired row under the same VoucherNo. OnAppearing loads the user's account, the counterpart
 * user and that user's account, and any image stored for the voucher. Update_Clicked rewrites the
 * paired credit row and shifts both balances by the change from oldTransaction. Delete_Clicked
 * removes both rows and reverses the balances, then removes the voucher image and reminder. Image
 * choices are staged through the picker and written to disk only by Get_PIC during Update, while
 * Settings.Check is "OK" while the popup is open and "NO" after it closes.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartAccount.Models;
using System.IO;
using Rg.Plugins.Popup.Services;
using Plugin.Media.Abstractions;
using Plugin.Media;
using SmartAccount.Sender;
using SmartAccount.Setting;

namespace SmartAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditTransfer : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Raised through OnEditedDone on every disappearance, on each validation failure and after
        /// update or delete, so a subscriber may be called more than once for one edit.
        /// </summary>
        public event EventHandler EditedSucceeded;
        /// <summary>
        /// DesFile is the image path for the voucher, Desc is appended to the shared text, and
        /// orgNote keeps the note exactly as loaded, before Update adds its prefix.
        /// </summary>
        string DesFile, Desc,orgNote;
        /// <summary>
        /// Action code derived from the picker index. It is recomputed in both
        /// pickOfFiles_SelectedIndexChanged and Get_PIC, so the two always agree.
        /// </summary>
        int OP;
        /// <summary>
        /// Set when an image file for the voucher exists at OnAppearing. It chooses the picker list
        /// and the offset added to the selected index.
        /// </summary>
        bool exist;
        /// <summary>
        /// Set only when ReminderPage raises SavedSucceeded. It is cleared on appearing and before
        /// each reminder popup, so a reminder is saved only if one was saved during this visit.
        /// </summary>
        ReminderPage getReminder;
        Transaction TR;
        MediaFile file;
        DateTime _TranDate;
        User _User;
        User _ToUser;
        Account CurAccount,_Account;
        /// <summary>
        /// Amount as loaded: Credit when Debit is zero, otherwise Debit. Balances move by the
        /// difference between it and the new debit, and it is reset to 0 after a successful update
        /// or delete.
        /// </summary>
        public decimal oldTransaction;
        /// <summary>
        /// Counterpart user id: To when non-zero, otherwise From.
        /// </summary>
        int _CurrId, _ToUserId;
        /// <summary>
        /// Empty on appearing and "OK" after a delete, so the opener can tell a delete from an
        /// edit.
        /// </summary>
        public string deleted;
        private void _GetReminder(object sender, EventArgs e)
        {
            getReminder = (ReminderPage)sender;
        }

        private void OnEditedDone()
        {
            // Copying the delegate to a local first keeps the null check and the call on the same
            // handler list.
            var Edited = EditedSucceeded;
            if (Edited != null)
            {
                Edited(this, EventArgs.Empty);
            }
        }
        public EditTransfer(int currId, string _Desc, object user)
        {
            InitializeComponent();
            // One scaled size is applied to every label, entry, picker and button so the popup
            // stays uniform.
            double FS = Sender.Sender.GetScaledFontSize();
            lbl1.FontSize = FS;
            _AmntD.FontSize = FS;
            lbl2.FontSize = FS;
            lbl3.FontSize = FS;
            _AmntC.FontSize = FS;
            _DatePicker.FontSize = FS;
            _Note.FontSize = FS;
            btnupdate.FontSize = FS;
            btndelete.FontSize = FS;
            // Captured by the tap handler so a second tap is ignored until PushAsync returns.
            bool isRunning = false;
            DesFile = string.Empty;
            exist = false;
            _User = (User)user;
            _CurrId = currId;
            Desc = _Desc;

            var tapGestureRecognizer = new TapGestureRecognizer();
            Reminder.GestureRecognizers.Add(tapGestureRecognizer);
            tapGestureRecognizer.Tapped += async (s, e) =>
            {
                if (isRunning) return; isRunning = true;
                getReminder = null;
                // The reminder popup is keyed by the voucher number; its saved result arrives
                // through _GetReminder.
                ReminderPage R = new ReminderPage(TR.VoucherNo);
                R.SavedSucceeded += (_GetReminder);
                await PopupNavigation.Instance.PushAsync(R);
                isRunning = false;
                return;
            };

            var Btn = new TapGestureRecognizer();
            Cancel.GestureRecognizers.Add(Btn);
            Btn.Tapped += ((s, e) =>
            {
                try
                {
                    // With an image the picker shows Browse, Del, Camera and _Phone at indices 0
                    // to 3; without one it shows only Camera and _Phone at 0 and 1. The handler
                    // then adds 2, so Camera is always OP 2.
                    if (exist == true)
                    {
                        string[] BrowsingName = { App._resourceApp.GetString("Browse"), App._resourceApp.GetString("Del"),
                                                     App._resourceApp.GetString("Camera"),
                                                      App._resourceApp.GetString("_Phone") };
                        var SpeciliatiesPickerData = new List<object>();
                        foreach (string p in BrowsingName)
                            SpeciliatiesPickerData.Add(new PickerItem<string>(p));
                        pickOfFiles.ItemsSource = SpeciliatiesPickerData;
                        // Focusing opens the picker; the choice is handled in
                        // pickOfFiles_SelectedIndexChanged.
                        pickOfFiles.Focus();
                    }
                    else
                    {
                        string[] BrowsingName = { App._resourceApp.GetString("Camera"),
                                             App._resourceApp.GetString("_Phone") };
                        var SpeciliatiesPickerData = new List<object>();
                        foreach (string p in BrowsingName)
                            SpeciliatiesPickerData.Add(new PickerItem<string>(p));
                        pickOfFiles.ItemsSource = SpeciliatiesPickerData;
                        pickOfFiles.Focus();
                    }
                }
                catch (Exception ex)
                {
                    Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
                }
            });
        }

        async void pickOfFiles_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (pickOfFiles.SelectedIndex != -1)
            {
                try
                {
                    OP = 0;
                    if (exist == false) { OP = 2; }
                    // Example: with no image, choosing index 1 (_Phone) gives OP = 2 + 1 = 3,
                    // which falls through to the gallery pick. With an image, index 1 gives OP 1,
                    // which is Del.
                    OP = OP + pickOfFiles.SelectedIndex;
                    if (OP == 0)
                    {
                        // OP 0 shares the stored voucher image by its file name.
                        await DependencyService.Get<IShare>().Show("SmartAccountantP", TR.User.Name, (TR.VoucherNo + ".jpg"));
                        return;
                    }
                    if (OP == 1) //del
                    {
                        // Del only resets the preview; the file is deleted later by Get_PIC when
                        // Update is pressed.
                        Cancel.Source = "Camera.png";
                        return;
                    }
                    if (OP == 2)
                    {
                        Call.Call.ChkCamera();
                        // The captured photo is held in file and copied to the voucher path only
                        // by Get_PIC.
                        file = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                        {
                            PhotoSize = PhotoSize.Small,
                            CompressionQuality = 92,
                            Directory = "Photos",
                            Name = "Pic.jpg",
                            DefaultCamera = CameraDevice.Rear,
                            AllowCropping = true
                        });
                        // A cancelled capture returns null and leaves the preview as it was.
                        if (file == null)
                            return;
                        // The lambda opens a new stream each time the image source is loaded.
                        Cancel.Source = ImageSource.FromStream(() =>
                        {
                            var stream = file.GetStream();
                            return stream;
                        });
                        return;
                    }
                    // Any remaining OP, which is 3, picks a photo from the gallery.
                    Call.Call.ChkCamera();
                    file = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions
                    {
                        PhotoSize = PhotoSize.Small,
                        CompressionQuality = 92
                    });
                    if (file == null)
                        return;
                    Cancel.Source = ImageSource.FromStream(() =>
                    {
                        var stream = file.GetStream();
                        return stream;
                    });
                    return;
                }
                catch (Exception Ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), Ex.Message, App._resourceApp.GetString("ok"));
                }
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            OnEditedDone();
            // Marks the popup as closed; OnAppearing and the validation paths set it back to "OK".
            Settings.Check = "NO";
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                deleted = string.Empty;
                getReminder = null;
                Settings.Check = "OK";
                // Account of the page's user in currency _CurrId; every balance check and update
                // uses it.
                Account C = await new SARepository<Account>(App.Database).GetAsync(a => a.CurrencyId == _CurrId && a.UserId == _User.Id);
                CurAccount = C;
                // BindingContext must already be a Transaction; otherwise the cast throws and the
                // empty catch leaves the page unloaded.
                Transaction Tr = (Transaction)BindingContext;
                TR = Tr;
                orgNote = Tr.Note;
                file = null;
                DesFile = DependencyService.Get<ISALocHelper>().GetPath((TR.VoucherNo + ".jpg"));
                if (File.Exists(DesFile))
                {
                    exist = true;
                    Cancel.Source = ImageSource.FromFile(DesFile);
                }
                try
                {
                    // Notes are stored as "(label :-name)text". Splitting on ')' takes the segment
                    // after the first ')', so "(To :-Sam)rent" shows "rent". A note with no ')'
                    // throws IndexOutOfRange and the entry stays as it was.
                    string NS = Tr.Note.Split(')')[1];
                    _Note.Text = NS;
                }
                catch
                { }
                _DatePicker.Date = Tr.TranDate;
                _TranDate = Tr.TranDate;
                // Only the side that carries an amount stays editable. If both sides are zero,
                // both entries are disabled and oldTransaction ends as 0.
                if (Tr.Debit == 0)
                {
                    _AmntD.IsEnabled = false;
                    oldTransaction = Tr.Credit;
                }
                if (Tr.Credit == 0) { _AmntC.IsEnabled = false; oldTransaction = Tr.Debit; }
                if (Tr.To != 0) { _ToUserId = Tr.To; }
                else { _ToUserId = Tr.From; }
                // If the sender user can no longer be found, update and delete are disabled and
                // the counterpart is not loaded.
                if (Tr.From != 0 && await new SARepository<User>(App.Database).GetAsync(u => u.Id == Tr.From) == null)
                {
                    btnupdate.IsEnabled = false;
                    btndelete.IsEnabled = false;
                    return;
                }
                // The counterpart's account in the same currency is loaded only when the user
                // exists; Update and Delete use it as _Account.
                User U = await new SARepository<User>(App.Database).GetWithChildAsync(_ToUserId);
                _ToUser = U;
                if (_ToUser != null)
                {
                    Account A = await new SARepository<Account>(App.Database).GetAsync(a => a.CurrencyId == _CurrId && a.UserId == _ToUser.Id);
                    _Account = A;
                }
            }
            catch
            { }
        }


        private void _DatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            // The picked date is held here and written to both rows only on Update.
            _TranDate = e.NewDate;
        }

        private async void Update_Clicked(object sender, EventArgs e)
        {
            try
            {
                Transaction Tr = (Transaction)BindingContext;
                // Only a debit created on this side, with Credit 0 and From 0, can be edited.
                // Other rows get the trNote2 message with the counterpart's name.
                if (Tr.Credit == 0 && Tr.From == 0)
                {
                    // decimal.Parse throws on non-numeric text, and the outer catch shows the
                    // message.
                    if (string.IsNullOrEmpty(_AmntD.Text) || decimal.Parse(_AmntD.Text) == 0)
                    {
                        OnEditedDone();
                        await DisplayAlert(App._resourceApp.GetString("Amount"), App._resourceApp.GetString("enAmount"), App._resourceApp.GetString("ok"));
                        _AmntD.Focus();
                        Settings.Check = "OK";
                        return;
                    }
                    // Rejects only an increase larger than the current balance, and never in basic
                    // mode. Example: old 100, balance 120: new 250 gives 150 > 120 and is
                    // rejected, while new 200 gives 100 and is accepted.
                    if (decimal.Parse(_AmntD.Text) - oldTransaction > CurAccount.AccBalance && decimal.Parse(_AmntD.Text) > oldTransaction && !Settings.IsBasic)
                    {
                        OnEditedDone();
                        await DisplayAlert(App._resourceApp.GetString("Bal"), (App._resourceApp.GetString("_balance") + _User.Name + App._resourceApp.GetString("Notsuf")), App._resourceApp.GetString("ok"));
                        _AmntD.Focus();
                        Settings.Check = "OK";
                        return;
                    }

                    Tr.TranDate = _TranDate;
                    // The paired row is the counterpart's credit: same VoucherNo with Debit 0.
                    Transaction t = await new SARepository<Transaction>(App.Database).GetAsync(T => T.VoucherNo == Tr.VoucherNo && T.Debit == 0);
                    if (t != null)
                    {
                        t.VoucherNo = Tr.VoucherNo;
                        t.Debit = 0;
                        // The counterpart's credit mirrors this debit, and its note is rebuilt
                        // with the trFrom label and this user's name.
                        t.Credit = Tr.Debit;
                        t.Note = "(" + App._resourceApp.GetString("trFrom") + " :-" + _User.Name + ")" + _Note.Text;
                        t.TranDate = _TranDate;
                        // The image choice is committed before the database writes.
                        Get_PIC();
                        await new SARepository<Transaction>(App.Database).UpdateAsync(t);
                        // Balances move by the difference only. Example: counterpart 500 becomes
                        // 500 + 150 - 100 = 550, and this account 300 becomes 300 - 150 + 100 =
                        // 250. Zero counts as Red.
                        _Account.AccBalance = _Account.AccBalance + Tr.Debit - oldTransaction;
                        if (_Account.AccBalance > 0)
                        {
                            _Account.LabelColor = "Green";
                        }
                        else
                        {
                            _Account.LabelColor = "Red";
                        }
                        CurAccount.AccBalance = CurAccount.AccBalance - Tr.Debit + oldTransaction;
                        if (CurAccount.AccBalance > 0)
                        {
                            CurAccount.LabelColor = "Green";
                        }
                        else
                        {
                            CurAccount.LabelColor = "Red";
                        }
                        await new SARepository<Account>(App.Database).UpdateAsync(_Account);
                        await new SARepository<Account>(App.Database).UpdateAsync(CurAccount);
                        // The trTo label and counterpart name are put in front of the stored note;
                        // OnAppearing strips them again through the split on ')'.
                        Tr.Note = "(" + App._resourceApp.GetString("trTo") + " :-" + _ToUser.Name + ")" + Tr.Note;
                        await new SARepository<Transaction>(App.Database).UpdateAsync(Tr);
                        string MyNote = Tr.Note + "(" + App._resourceApp.GetString("Debit") + " : " + Tr.Debit + @")";
                        // The reminder reuses the id, date and name from the reminder popup, with
                        // a note that adds the debit amount.
                        if (getReminder != null)
                        {
                            await new SARepository<TReminder>(App.Database).SaveEntityAsync(new TReminder
                            { Id = getReminder.VNO, Date = getReminder._TranDate, Note = MyNote, AccName = _User.Name });
                        }
                    }
                    else
                    {
                        // With no paired row, nothing is saved and the message depends on whether
                        // the counterpart user was found.
                        if (_ToUser == null)
                        {
                            await DisplayAlert(App._resourceApp.GetString("Updatetr"), App._resourceApp.GetString("trNote"), App._resourceApp.GetString("ok"));
                        }
                        else
                        {
                            await DisplayAlert(App._resourceApp.GetString("Updatetr"), App._resourceApp.GetString("trNote1"), App._resourceApp.GetString("ok"));
                        }
                    }
                    oldTransaction = 0;
                }
                else
                {
                    await DisplayAlert(App._resourceApp.GetString("Updatetr"), App._resourceApp.GetString("trNote2") + _ToUser.Name, App._resourceApp.GetString("ok"));
                }
                // The popup closes after a save or a message; after an exception it stays open.
                OnEditedDone();
                Settings.Check = "NO";
                await PopupNavigation.Instance.PopAsync(true);
            }
            catch (Exception Ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), Ex.Message, App._resourceApp.GetString("ok"));
            }
        }

        /// <summary>
        /// Uses the same OP mapping as the picker. OP 0 changes nothing, Del removes the stored
        /// image, and Camera or gallery replace it with the captured file. With no selection it
        /// does nothing.
        /// </summary>
        private void Get_PIC()
        {
            if (pickOfFiles.SelectedIndex != -1)
            {
                try
                {
                    OP = 0;
                    if (exist == false) { OP = 2; }
                    OP = OP + pickOfFiles.SelectedIndex;
                    if (OP == 0)
                        return;
                    if (OP == 1) //del
                    {
                        string DesFLD = DependencyService.Get<ISALocHelper>().GetPath((TR.VoucherNo + ".jpg"));
                        if (File.Exists(DesFLD))
                        {
                            File.Delete(DesFLD);
                        }
                        return;
                    }
                    if (file != null)
                    {
                        string DesFLD = DependencyService.Get<ISALocHelper>().GetPath((TR.VoucherNo + ".jpg"));
                        if (File.Exists(DesFLD))
                        {
                            File.Delete(DesFLD);
                        }
                        // The captured file is copied to the voucher path and then its temporary
                        // copy is removed.
                        var bytes = File.ReadAllBytes(file.Path);
                        File.WriteAllBytes(DesFLD, bytes);
                        File.Delete(file.Path);
                    }
                }
                catch (Exception Ex)
                {
                    // This method is synchronous, so the alert is started but not awaited.
                    Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), Ex.Message, App._resourceApp.GetString("ok"));
                }
            }
        }

        private async void Delete_Clicked(object sender, EventArgs e)
        {
            try
            {
                bool result = await DisplayAlert(App._resourceApp.GetString("Deltran"), App._resourceApp.GetString("rySure"), App._resourceApp.GetString("ok"), App._resourceApp.GetString("NO"));
                if (result == true)
                {
                    Transaction Tr = (Transaction)BindingContext;

                    // As in Update, only rows with Credit 0 can be deleted; other rows show
                    // trNote2.
                    if (Tr.Credit == 0)
                    {
                        // Refuses when the bound debit differs from the amount captured on
                        // appearing.
                        if (oldTransaction != Tr.Debit)
                        {
                            OnEditedDone();
                            await DisplayAlert(App._resourceApp.GetString("Deltran"), App._resourceApp.GetString("delNote"), App._resourceApp.GetString("ok"));
                            _AmntD.Focus();
                            Settings.Check = "OK";
                            return;
                        }
                        // Removes the counterpart's credit and reverses both balances. Example:
                        // debit 100 takes the counterpart from 500 to 400 and this account from
                        // 300 to 400.
                        Transaction t = await new SARepository<Transaction>(App.Database).GetAsync(T => T.VoucherNo == Tr.VoucherNo && T.Debit == 0);
                        if (t != null)
                        {
                            await new SARepository<Transaction>(App.Database).DelAsync(t);
                            _Account.AccBalance = _Account.AccBalance - Tr.Debit;
                            if (_Account.AccBalance > 0)
                            {
                                _Account.LabelColor = "Green";
                            }
                            else
                            {
                                _Account.LabelColor = "Red";
                            }
                            CurAccount.AccBalance = CurAccount.AccBalance + Tr.Debit;
                            await new SARepository<Transaction>(App.Database).DelAsync(Tr);
                            if (CurAccount.AccBalance > 0)
                            {
                                CurAccount.LabelColor = "Green";
                            }
                            else
                            {
                                CurAccount.LabelColor = "Red";
                            }
                            await new SARepository<Account>(App.Database).UpdateAsync(_Account);
                            await new SARepository<Account>(App.Database).UpdateAsync(CurAccount);
                        }
                        else
                        {
                            // With no paired row, only this side's row and balance are reverted.
                            CurAccount.AccBalance = CurAccount.AccBalance + Tr.Debit;
                            await new SARepository<Transaction>(App.Database).DelAsync(Tr);
                            if (CurAccount.AccBalance > 0)
                            {
                                CurAccount.LabelColor = "Green";
                            }
                            else
                            {
                                CurAccount.LabelColor = "Red";
                            }
                            await new SARepository<Account>(App.Database).UpdateAsync(CurAccount);
                        }
                        // The image and reminder keyed by the voucher number go with the
                        // transaction.
                        string DesFLD = DependencyService.Get<ISALocHelper>().GetPath((TR.VoucherNo + ".jpg"));
                        if (File.Exists(DesFLD))
                        {
                            File.Delete(DesFLD);
                        }
                        TReminder R = await new SARepository<TReminder>(App.Database).GetAsync(a => a.Id == TR.VoucherNo);
                        if (R != null)
                        {
                            await new SARepository<TReminder>(App.Database).DelAsync(R);
                        }
                        oldTransaction = 0;
                        // Tells the opener that a delete happened.
                        deleted = "OK";
                        OnEditedDone();
                    }
                    else
                    {
                        await DisplayAlert(App._resourceApp.GetString("Deltran"), App._resourceApp.GetString("trNote2") + _ToUser.Name, App._resourceApp.GetString("ok"));
                    }
                }
                // The popup also closes when the user declines the confirmation.
                Settings.Check = "NO";
                await PopupNavigation.Instance.PopAsync(true);
            }
            catch (Exception Ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), Ex.Message, App._resourceApp.GetString("ok"));
            }
        }

        private async void TranShare_Clicked(object sender, EventArgs e)
        {
            try
            {
                string act = await DisplayActionSheet(App._resourceApp.GetString("share"), App._resourceApp.GetString("Exit"), null,
                     App._resourceApp.GetString("ShareAsText"),
                      App._resourceApp.GetString("ShareAsPdf"));

                // The chosen text is compared with the resource strings; Exit or a dismissed sheet
                // matches neither and does nothing.
                if (act == App._resourceApp.GetString("ShareAsText"))
                {
                    ShareTransaction();
                }
                else if (act == App._resourceApp.GetString("ShareAsPdf"))
                {
                    VoucherType VocType = VoucherType.ReceiptVoucher;
                    // A positive debit is shown as a payment voucher, anything else as a receipt.
                    if (TR.Debit > 0) { VocType = VoucherType.PaymentVoucher; };
                    await Navigation.PushModalAsync(new VoucherPage(VocType, TR));
                    // The voucher page is pushed modally before this popup closes.
                    await PopupNavigation.Instance.PopAsync(true);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Async void, so the caller does not wait. Debits use the onYou label and credits the
        /// Yours label, with the amount in App.AmtFormat followed by Desc.
        /// </summary>
        private async void ShareTransaction()
        {
            string msg = string.Empty;
            try
            {
                string MyStr = string.Empty;
                if (TR.Debit > 0)
                {
                    MyStr = App._resourceApp.GetString("onYou") + " : " + string.Format(App.AmtFormat, TR.Debit) + " " + Desc;
                }
                else
                {
                    MyStr = App._resourceApp.GetString("Yours") + " : " + string.Format(App.AmtFormat, TR.Credit) + " " + Desc;
                }
                // The date is written as yyyyMMdd and the details use orgNote, the note before any
                // prefix from Update. The joined text is itself the format string, so a brace in
                // it raises FormatException, which is shown by the catch.
                msg = string.Format(App._resourceApp.GetString("Date") + " :"+TR.TranDate.ToString("yyyyMMdd") +" /"+MyStr + " / " + App._resourceApp.GetString("Details") + " : " + orgNote);

                await DependencyService.Get<IShare>().Show("Smart Accountant", msg, null);
            }
            catch(Exception Ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), Ex.Message, App._resourceApp.GetString("ok"));
            }
        }
    }
}
