/*
 * Popup page that edits an existing transaction's type, date and note, manages an image attached
 * to its voucher number, and shares the transaction as text or as a voucher page. The constructor
 * scales the fonts, starts loading all transaction types and wires tap handlers for the reminder
 * icon and the image icon. OnAppearing reads the Transaction from BindingContext into TR and fills
 * the controls, and it sets exist when the voucher's image file is already on disk. A choice in
 * the image picker is mapped to an OP code: pickOfFiles_SelectedIndexChanged previews it, while
 * Get_PIC writes or deletes the voucher's image file. Closing the page raises EditedSucceeded and
 * resets Settings.Check.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using SmartAccount.Call;
using SmartAccount.Models;
using SmartAccount.Sender;
using SmartAccount.Setting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditTran : Rg.Plugins.Popup.Pages.PopupPage
    {
        string DesFile;
        /// <summary>
        /// Pending query started in the constructor; OnAppearing awaits it to fill the type picker,
        /// so the load runs while the page is being built.
        /// </summary>
        Task<List<TranType>> lstrType;
        string Desc;
        /// <summary>
        /// Both image menus are mapped to the same codes here: 0 share, 1 delete, 2 camera, 3
        /// gallery.
        /// </summary>
        int OP;
        /// <summary>
        /// Set by the type picker; _TrType is the type loaded for the transaction in OnAppearing.
        /// </summary>
        TranType TrType;
        /// <summary>
        /// Becomes true when OnAppearing finds the voucher's image file; it decides which image
        /// menu is shown and how OP is computed.
        /// </summary>
        private bool exist = false;
        DateTime _TranDate;
        public string deleted;
        /// <summary>
        /// Set by _GetReminder when the reminder popup raises SavedSucceeded, and cleared each time
        /// the reminder icon is tapped or the page appears.
        /// </summary>
        private ReminderPage getReminder;
        /// <summary>
        /// Last photo taken or picked; read by the preview lambdas and copied into place by
        /// Get_PIC.
        /// </summary>
        private MediaFile file;
        Transaction TR;
        TranType _TrType;
        User _User;
        int CurrId;
        List<FTxtEnterd> _FEList;
        Account _Account;
        Account _TrAccount;
        /// <summary>
        /// Amount on the non-zero side of the transaction, set in OnAppearing.
        /// </summary>
        public decimal oldTransaction;
        void _GetReminder(object sender, EventArgs e)
        {
            getReminder = (ReminderPage)sender;
        }
        /// <summary>
        /// Blocks a second tap from pushing another reminder popup while the first push is still
        /// awaited.
        /// </summary>
        bool isRunning = false;
        public event EventHandler EditedSucceeded;
        /// <summary>
        /// Called from OnDisappearing, so subscribers are notified each time the popup closes,
        /// whatever the user did.
        /// </summary>
        void OnEditedDone()
        {
            if (EditedSucceeded != null)
                EditedSucceeded(this, EventArgs.Empty);
        }
        #region Methods
        /// <summary>
        /// currid picks the currency used to find accounts, desc is appended to shared text, and
        /// user must be a User or the cast throws.
        /// </summary>
        public EditTran(int currid, string desc, object user)
        {
            InitializeComponent();
            var FontSize = Sender.Sender.GetScaledFontSize();
            lbl1.FontSize = FontSize;
            _AmntD.FontSize = FontSize;
            GetTRtype.FontSize = FontSize;
            lbl2.FontSize = FontSize;
            lbl3.FontSize = FontSize;
            _AmntC.FontSize = FontSize;
            _DatePicker.FontSize = FontSize;
            _Note.FontSize = FontSize;
            btn1.FontSize = FontSize;
            btn2.FontSize = FontSize;

            // Not awaited here; see lstrType.
            lstrType = new SARepository<TranType>(App.Database).GetAllAsync();

            DesFile = string.Empty;
            exist = false;
            _User = (User)user;
            CurrId = currid;
            Desc = desc;
            _TranDate = DateTime.Now;
            var tapG = new TapGestureRecognizer();
            Reminder.GestureRecognizers.Add(tapG);
            // The reminder page is keyed by TR.VoucherNo, which is assigned in OnAppearing.
            tapG.Tapped += async (s, e) =>
            {
                if (isRunning) return;
                isRunning = true;
                getReminder = null;

                var rem = new ReminderPage(TR.VoucherNo);
                rem.SavedSucceeded += _GetReminder;

                await PopupNavigation.Instance.PushAsync(rem);

                // Reset as soon as the push completes, that is once the popup is shown, not when
                // it closes.
                isRunning = false;
            };
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            Cancel.GestureRecognizers.Add(tapGestureRecognizer);
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                try
                {
                    // With an image the menu is Browse, Del, Camera, Phone (indexes 0–3); without
                    // one it is Camera, Phone (indexes 0–1).
                    if (exist)
                    {
                        string[] Items = { App._resourceApp.GetString("Browse"), App._resourceApp.GetString("Del"), App._resourceApp.GetString("Camera"), App._resourceApp.GetString("_Phone") };
                        List<PickerItem<string>> MyFields = new List<PickerItem<string>>();
                        foreach (string o in Items)
                            MyFields.Add(new PickerItem<string>(o));
                        pickOfFiles.ItemsSource = MyFields;
                    }
                    else
                    {
                        string[] Items = { App._resourceApp.GetString("Camera"), App._resourceApp.GetString("_Phone") };
                        List<PickerItem<string>> MyFields = new List<PickerItem<string>>();
                        foreach (string o in Items)
                            MyFields.Add(new PickerItem<string>(o));
                        pickOfFiles.ItemsSource = MyFields;
                    }
                    // The picker is shown only long enough to take focus and open its native list,
                    // then hidden again so only the selection dialog is visible.
                    pickOfFiles.IsVisible = true;
                    pickOfFiles.Unfocus();
                    pickOfFiles.Focus();
                    pickOfFiles.IsVisible = false;
                }
                catch (Exception ex) { Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok")); }
            };
        }
        private async void pickOfFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (pickOfFiles.SelectedIndex != -1)
            {
                try
                {
                    // Without an image the index is shifted by 2, e.g. "Phone" at index 1 gives OP
                    // 3 (gallery); with an image "Del" at index 1 gives OP 1.
                    OP = 0;
                    if (!exist) OP = 2;
                    OP += pickOfFiles.SelectedIndex;
                    if (OP == 0)
                    {
                        // Shares the stored image file, found by the voucher-number file name.
                        await DependencyService.Get<IShare>().Show("SmartAccountantP", _User.Name, TR.VoucherNo.ToString() + ".jpg");
                    }
                    else if (OP == 1)
                    {
                        // Delete only swaps the preview back to the camera icon; the file itself
                        // is removed by Get_PIC.
                        Cancel.Source = "Camera.png";
                    }
                    else if (OP == 2)
                    {
                        Call.Call.ChkCamera();
                        // The small photo is saved under Photos/Pic.jpg; Get_PIC later moves it
                        // from file.Path to the voucher's path.
                        file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                        {
                            PhotoSize = PhotoSize.Small,
                            CompressionQuality = 92,
                            Directory = "Photos",
                            Name = "Pic.jpg",
                            DefaultCamera = CameraDevice.Rear,
                            AllowCropping = true
                        });
                        // A cancelled capture returns null, and the previous preview is left in
                        // place.
                        if (file == null)
                            return;
                        // The lambda opens a new stream from file each time the image source
                        // loads.
                        Cancel.Source = ImageSource.FromStream(() =>
                        {
                            var stream = file.GetStream();
                            return stream;
                        });
                    }
                    else
                    {
                        Call.Call.ChkCamera();
                        file = await CrossMedia.Current.PickPhotoAsync(
                           new PickMediaOptions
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
                    }

                }
                catch (Exception ex) { await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok")); }
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            OnEditedDone();
            // Settings.Check is "OK" while the popup is open and "NO" after it closes.
            Settings.Check = "NO";
        }
        /// <summary>
        /// Uses the same hidden-picker step as the image menu to open the type list.
        /// </summary>
        private void GetTRtype_Clicked(object sender, EventArgs e)
        {
            pickOfUType.IsVisible = true;
            pickOfUType.Unfocus();
            pickOfUType.Focus();
            pickOfUType.IsVisible = false;
        }
        private void pickOfUType_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = sender as Picker;
            // Only TrType and the button label change here; the transaction is not updated in this
            // handler.
            TrType = (TranType)(picker.SelectedItem);
            GetTRtype.Text = TrType.Tran_Type;
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                deleted = "";
                Settings.Check = "OK";
                _TrType = null;
                getReminder = null;
                // The caller must set BindingContext to a Transaction before the page appears.
                Transaction Tr = (Transaction)BindingContext;
                TR = Tr;
                // TranTypeId 0 means the transaction has no type, so it is attached to the type
                // with id 1 and saved; .Wait() blocks until that update finishes.
                if (Tr.TranTypeId != 0)
                    _TrType = await new SARepository<TranType>(App.Database).GetWithChildAsync(Tr.TranTypeId);
                else
                {
                    _TrType = await new SARepository<TranType>(App.Database).GetWithChildAsync(1);
                    _TrType.Transactions.Add(Tr);
                    new SARepository<TranType>(App.Database).UpdateWithChildAsync(_TrType).Wait();
                }
                GetTRtype.Text = _TrType.Tran_Type;
                pickOfUType.ItemsSource = await lstrType;
                // Account for this currency and user; when the app is not in basic mode, the
                // account for user id 1 in the same currency is also loaded.
                _Account = await new SARepository<Account>(App.Database).GetAsync(a => a.CurrencyId == CurrId && a.UserId == _User.Id);
                if (!Settings.IsBasic)
                    _TrAccount = await new SARepository<Account>(App.Database).GetAsync(a => a.CurrencyId == CurrId && a.UserId == 1);
                try
                {
                    // Only the text after the first ')' is shown, e.g. "(Cash) rent" gives "
                    // rent"; a note with no ')' has one segment, so [1] throws and the empty catch
                    // leaves the field unchanged.
                    string NoteEdit = Tr.Note.Split(')')[1];
                    _Note.Text = NoteEdit;
                }
                catch { }
                if (Tr != null)
                {
                    _DatePicker.Date = Tr.TranDate;
                    _TranDate = Tr.TranDate;
                    // A zero side gets its entry disabled and oldTransaction takes the other side;
                    // when both sides are zero, both entries are disabled and oldTransaction ends
                    // at Debit, 0.
                    if (Tr.Debit == 0)
                    {
                        _AmntD.IsEnabled = false;
                        oldTransaction = Tr.Credit;
                    }
                    if (Tr.Credit == 0)
                    {
                        _AmntC.IsEnabled = false;
                        oldTransaction = Tr.Debit;
                    }
                }
                // The image path comes from the voucher number, e.g. voucher 15 maps to "15.jpg"
                // in the folder given by ISALocHelper.
                DesFile = DependencyService.Get<ISALocHelper>().GetPath(TR.VoucherNo.ToString() + ".jpg");
                if (File.Exists(DesFile))
                {
                    exist = true;
                    Cancel.Source = ImageSource.FromFile(DesFile);
                }
                _FEList = await new SARepository<FTxtEnterd>(App.Database).GetAllAsync();
            }
            catch (Exception ex) { await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok")); }
        }
        
        private void _DatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            _TranDate = e.NewDate;
        }
        /// <summary>
        /// Applies the image choice using the same OP codes: 1 deletes the stored file, 2 and 3
        /// move the captured or picked photo to the voucher's file, and 0 does nothing.
        /// </summary>
        private void Get_PIC()
        {
            if (pickOfFiles.SelectedIndex != -1)
            {
                try
                {
                    OP = 0;
                    if (!exist) OP = 2;
                    OP += pickOfFiles.SelectedIndex;
                    if (OP == 0)
                    {

                    }
                    else if (OP == 1)
                    {
                        string Path = DependencyService.Get<ISALocHelper>().GetPath(TR.VoucherNo.ToString() + ".jpg");
                        if (File.Exists(Path)) File.Delete(Path);
                    }
                    else
                    {
                        if (file != null)
                        {
                            string Path = DependencyService.Get<ISALocHelper>().GetPath(TR.VoucherNo.ToString() + ".jpg");
                            if (File.Exists(Path)) File.Delete(Path);
                            // Moves the photo by copying its bytes and then deleting the source,
                            // replacing any earlier voucher image.
                            byte[] arrayB = File.ReadAllBytes(file.Path);
                            File.WriteAllBytes(Path, arrayB);
                            File.Delete(file.Path);
                        }
                    }
                }
                catch (Exception ex) { Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok")); }
            }
        }
        /// <summary>
        /// Lets the user share as text or open a printable voucher page.
        /// </summary>
        async void TranShare_Clicked(object sender, EventArgs e)
        {
            try
            {
                var action = await DisplayActionSheet(App._resourceApp.GetString("share"), App._resourceApp.GetString("Exit"), null, App._resourceApp.GetString("ShareAsText"), App._resourceApp.GetString("ShareAsPdf"));

                if (action == App._resourceApp.GetString("ShareAsText"))
                {
                    ShareTransaction();
                    return;
                }
                if (action == App._resourceApp.GetString("ShareAsPdf"))
                {
                    VoucherType _voucherType = VoucherType.ReceiptVoucher;
                    // A debit gives a payment voucher and anything else a receipt voucher; this
                    // popup is closed after the voucher page is pushed.
                    if (TR.Debit > 0) _voucherType = VoucherType.PaymentVoucher;
                    await Navigation.PushModalAsync(new VoucherPage(_voucherType, TR));
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                }
            }
            catch { }
        }
        /// <summary>
        /// Builds one line of date, amount side and note, and hands it to the platform share
        /// service.
        /// </summary>
        async void ShareTransaction()
        {
            string textMail = string.Empty;
            try
            {
                string shareOnYouYours = string.Empty;
                if (TR.Debit > 0)
                {
                    shareOnYouYours = App._resourceApp.GetString("onYou") + " : " + string.Format(App.AmtFormat, TR.Debit) + " " + Desc;
                }
                else
                {
                    shareOnYouYours = App._resourceApp.GetString("Yours") + " : " + string.Format(App.AmtFormat, TR.Credit) + " " + Desc;
                }
                // The date is written as year, month and day digits with no separators, followed
                // by the "on you" or "yours" amount and the note.
                textMail = string.Format(App._resourceApp.GetString("Date") + " :" + TR.TranDate.ToString("yyyyMMdd") + " /" + shareOnYouYours + " / " + App._resourceApp.GetString("Details") + " : " + TR.Note);
                await DependencyService.Get<IShare>().Show("Smart Accountant", textMail, null);
            }
            catch (Exception ex) { await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok")); }
        }
        /// <summary>
        /// Typing '/' in the note opens a list of stored quick texts, filtered by whatever is typed
        /// after the '/'.
        /// </summary>
        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (e.NewTextValue.ToLower().Contains("/"))
                {
                    if (_FEList.Count > 0)
                    {
                        _ListView.IsVisible = e.NewTextValue.Length > 0;
                        // The full list is shown when the text is a single character or when '/'
                        // is the last character.
                        if (e.NewTextValue.Count() == 1 || e.NewTextValue.Substring(e.NewTextValue.IndexOf("/")).Length == 1)
                        {
                            _ListView.ItemsSource = _FEList;
                        }
                        else
                        {
                            // s is the text after the first '/'; if it starts with a space, the
                            // last character of the note is removed.
                            string s = e.NewTextValue.Substring(e.NewTextValue.IndexOf("/") + 1);
                            if (s?.Substring(0, 1) == " ")
                            {
                                _Note.Text = e.NewTextValue.Remove(e.NewTextValue.Length - 1);
                            }
                            else
                            {
                                // When no name matches, the list is hidden and every '/' is
                                // removed, e.g. "rent/xyz" becomes "rentxyz".
                                if (_FEList?.Where(a => a.Name.ToLower().Contains(s.ToLower())).Count() == 0)
                                {
                                    _ListView.IsVisible = false;
                                    _Note.Text = e.NewTextValue.Replace("/", "");
                                }
                                else
                                    _ListView.ItemsSource = _FEList.Where(a => a.Name.ToLower().Contains(s.ToLower()));
                            }
                        }
                    }
                }
                else
                { _ListView.IsVisible = false; }
            }
            catch { }

        }
        async void list_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                try
                {
                    FTxtEnterd t = e.SelectedItem as FTxtEnterd;
                    // The chosen quick text replaces the '/' and the letters typed after it.
                    _Note.Text = _Note.Text.Remove(_Note.Text.IndexOf("/")) + t.Detial;
                    _ListView.IsVisible = false;
                }
                catch (Exception ex) { await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok")); }
                ((ListView)sender).SelectedItem = null;
            }
        }
        #endregion

    }
}
