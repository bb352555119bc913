/*
 * A popup for transferring an amount from the named account to another user in the given currency.
 * The constructor starts loading the currency and wires taps for a calculator, a reminder and a
 * photo, and OnAppearing then waits for that currency and loads all users. Focusing the search box
 * checks the amount against the balance before listing candidate users. Choosing a user makes sure
 * that user has an account in this currency, asks for confirmation, fills trprocess, stores any
 * reminder and photo under the next serial number, raises SavedSucceeded and closes the popup.
 */
using System;
using System.Collections.Generic;
using SmartAccount.Models;
using Xamarin.Forms;
using System.Linq;
using Rg.Plugins.Popup.Services;
using SmartAccount._Calc;
using System.IO;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using SmartAccount.Call;
using Rg.Plugins.Popup.Pages;

namespace SmartAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Transfer : PopupPage
    {
        #region variables and declarations
        /// <summary>
        /// Set only by _GetReminder when the reminder popup raises its own SavedSucceeded, and
        /// cleared before each reminder popup opens, so it is non-null only if a reminder was saved
        /// during the latest attempt.
        /// </summary>
        private ReminderPage getReminder;
        /// <summary>
        /// Raised by OnSavedDone after trprocess is filled and just before the popup is popped, so
        /// handlers can read trprocess.
        /// </summary>
        public event EventHandler SavedSucceeded;
        /// <summary>
        /// Null until a confirmed transfer; then holds the formatted amount, chosen user, date and
        /// note, with pType 1.
        /// </summary>
        public Trprocess trprocess;
        void OnSavedDone()
        {
            SavedSucceeded?.Invoke(this, EventArgs.Empty);
        }
        private void _GetReminder(object sender, EventArgs e)
        {
            getReminder = (ReminderPage)sender;
        }
        /// <summary>
        /// The last photo taken or picked; on save it is moved to a file named after the next
        /// serial number.
        /// </summary>
        MediaFile file;
        /// <summary>
        /// True while the search box should filter the list on typing; a selection sets it false
        /// and clearing the search text sets it back to true.
        /// </summary>
        bool radio;
        DateTime _TranDate;
        decimal _CurrenBal;
        /// <summary>
        /// All users, loaded in OnAppearing; every filter here hides Ids 1 and 2, users whose Owner
        /// is non-zero, and the user whose Name equals the source account name.
        /// </summary>
        List<User> _list;
        User BftUser;
        int _CurrId;
        string _date;
        /// <summary>
        /// Set true only when a selection has to create an account for the chosen user in this
        /// currency.
        /// </summary>
        public bool newCurr;
        Currency Curr1;
        /// <summary>
        /// Started in the constructor without waiting and awaited in OnAppearing, where its result
        /// becomes Curr1; until then a list selection does nothing.
        /// </summary>
        Task<Currency> _currency;
        #endregion
        /// <summary>
        /// CurrenBal is the source balance used by the overdraft check in Search_Focused, CurrId
        /// selects the currency, and name is shown in _Name and matched to leave the source account
        /// out of the user list.
        /// </summary>
        public Transfer(decimal CurrenBal, int CurrId, string name)
        {
            InitializeComponent();
            #region Texts
            double z = Sender.Sender.GetScaledFontSize();
            _Name.FontSize = z;
            lbl.FontSize = z;
            _DatePicker.FontSize = z;
            Search.FontSize = z;
            _Amnt.FontSize = z;
            _Note.FontSize = z;
            #endregion
            Setting.Settings.Check = "OK";
            newCurr = false;
            _CurrId = CurrId;
            // The repository call runs while the page is being built; its task is kept so
            // OnAppearing can await it.
            _currency = new SARepository<Currency>(App.Database).GetWithChildAsync(_CurrId);
            list.SeparatorColor = Color.Green;
            _CurrenBal = CurrenBal;
            _Name.Text = name;
            radio = true;
            _date = DateTime.Now.ToString(App.RepTFormat);
            // Another page sends a string under the "_ResultString" message, which is written
            // straight into the amount field.
            MessagingCenter.Subscribe<string>(this, "_ResultString", (sender) =>
            {
                _Amnt.Text = sender;
            });
            _TranDate = DateTime.Now;
            // Shared by the calculator and reminder taps, so a tap on either is ignored while a
            // push started by one of them is still being awaited.
            bool isRunning = false;
            TapGestureRecognizer tg_calc = new TapGestureRecognizer();
            calc.GestureRecognizers.Add(tg_calc);
            tg_calc.Tapped += async (s, e) =>
            {
                if (isRunning)
                    return;
                isRunning = true;
                await PopupNavigation.Instance.PushAsync(new Calc(new OperationViewModel()));
                isRunning = false;
            };
            TapGestureRecognizer tg_Reminder = new TapGestureRecognizer();
            Reminder.GestureRecognizers.Add(tg_Reminder);
            tg_Reminder.Tapped += async (s, e) =>
            {
                if (isRunning)
                    return;
                isRunning = true;
                getReminder = null;
                // The reminder gets the next serial number (SERNO plus one), the same number later
                // used to name the saved photo.
                ReminderPage remind = new ReminderPage(int.Parse(Setting.Settings.SERNO) + 1);
                remind.SavedSucceeded += _GetReminder;
                await PopupNavigation.Instance.PushAsync(remind);
                isRunning = false;
            };
            TapGestureRecognizer tg_camera = new TapGestureRecognizer();
            camera.GestureRecognizers.Add(tg_camera);
            tg_camera.Tapped += async (s, e) =>
            {
                try
                {
                    await CrossMedia.Current.Initialize();
                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                    {
                        await DisplayAlert(App._resourceApp.GetString("Camera"), App._resourceApp.GetString("noCamera"), App._resourceApp.GetString("ok"));
                        return;
                    }
                    // The accept button, labelled Camera, returns true and takes a new photo; the
                    // other button picks an existing one. Any exception in this handler ends the
                    // tap with no message.
                    bool action = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("picSource"), App._resourceApp.GetString("picSource"), App._resourceApp.GetString("Camera"), App._resourceApp.GetString("_Phone") );
                    if (action)
                    {
                        file = await CrossMedia.Current.TakePhotoAsync(
                            new StoreCameraMediaOptions
                            {
                                PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                                CompressionQuality = 92,
                                Directory = "Photos",
                                Name = "Pic.jpg"
                            });
                        if (file == null)
                            return;
                        // The factory opens a new stream from the file each time the image source
                        // asks for one.
                        camera.Source = ImageSource.FromStream(() =>
                        {
                            var stream = file.GetStream();
                            return stream;
                        });
                    }
                    else
                    {
                        file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions()
                        {
                            PhotoSize = PhotoSize.Small,
                            CompressionQuality = 92
                        });
                        if (file == null)
                            return;
                        camera.Source = ImageSource.FromStream(() =>
                        {
                            var stream = file.GetStream();
                            return stream;
                        });
                    }
                }
                catch
                {
                } 
            };
        }
        #region SearchBox
        /// <summary>
        /// Typing refilters the list only while radio is true, so after a user is chosen the text
        /// can change without reopening the list until the box is cleared.
        /// </summary>
        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(e.NewTextValue))
                {
                    radio = true;
                    list.ItemsSource =  _list.Where(c => c.Id != 1 && c.Id != 2 && c.Owner == 0 && !c.Name.Equals(_Name.Text)).ToList();
                }
                else if (radio)
                {
                    list.IsVisible = true;
                    list.ItemsSource = _list.Where(c => c.Id != 1 && c.Id != 2 && c.Owner == 0 && !c.Name.Equals(_Name.Text)).Where(a => a.Name.ToLower().Contains(e.NewTextValue.ToLower())).ToList();
                }
            }
            catch
            { }
        }
        #endregion
        #region Next process
        /// <summary>
        /// The work is posted to the main thread because it awaits database calls and then changes
        /// controls and shows dialogs.
        /// </summary>
        private void list_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Both a selected item and the loaded currency are needed; a selection made before
                // OnAppearing has set Curr1 is ignored.
                if (e.SelectedItem != null && Curr1 != null)
                {
                    try
                    {
                        radio = false;
                        var tr = e.SelectedItem as User;
                        // The user is read again with its children so its Accounts collection can
                        // be extended below.
                        var user = await new SARepository<User>(App.Database).GetWithChildAsync(tr.Id);
                        BftUser = user;
                        if (BftUser != null) 
                        {
                            list.IsVisible = false;
                            var acc = await new SARepository<Account>(App.Database).GetAsync(a => a.CurrencyId == _CurrId && a.UserId == BftUser.Id);
                            // With no account for this user and currency, a new one is inserted
                            // and linked to both the currency and the user. This happens before
                            // the confirmation, so the account stays even if the user answers no.
                            if (acc == null)
                            {
                                newCurr = true;
                                Account _Account = new Account();
                                _Account.AccOpenDate = _date;
                                _Account.LabelColor = "Black";
                                await new SARepository<Account>(App.Database).InsertWithChildAsync(_Account);
                                Curr1.Accounts.Add(_Account);
                                await new SARepository<Currency>(App.Database).UpdateWithChildAsync(Curr1);
                                BftUser.Accounts.Add(_Account);
                                await new SARepository<User>(App.Database).UpdateWithChildAsync(BftUser);
                            }
                            var action = await DisplayAlert(App._resourceApp.GetString("Transfer"), App._resourceApp.GetString("trTo") + " :-  " + BftUser.Name + "# " + _Amnt.Text + " " + Curr1.Desc, App._resourceApp.GetString("ok"), App._resourceApp.GetString("NO"));
                            if (action)
                            {
                                // The amount is normalised to ASCII digits, parsed and written
                                // back in App.AmtFormat, so trprocess and the note both carry the
                                // formatted text; empty text becomes null.
                                _Amnt.Text = !string.IsNullOrEmpty(_Amnt.Text) ? string.Format(App.AmtFormat, Decimal.Parse(_Amnt.Text
                                    .Replace("٠", "0")
                                    .Replace("١", "1")
                                    .Replace("٢", "2")
                                    .Replace("٣", "3")
                                    .Replace("٤", "4")
                                    .Replace("٥", "5")
                                    .Replace("٦", "6")
                                    .Replace("٧", "7")
                                    .Replace("٨", "8")
                                    .Replace("٩", "9"))) : null;

                                trprocess = null;
                                // For a note "rent" the result is "rent(" then the Debit text, " :
                                // ", the formatted amount and ")".
                                string note = $"{_Note.Text}" + "(" + $"{App._resourceApp.GetString("Debit")}" + " : " + $"{_Amnt.Text}" + ")";
                                // Saved under the reminder's VNO with its own date, not the
                                // transfer date.
                                if (getReminder != null)
                                {
                                    await new SARepository<TReminder>(App.Database).SaveEntityAsync(new TReminder
                                    {
                                        Id = getReminder.VNO,
                                        Date = getReminder._TranDate,
                                        Note = note,
                                        AccName = _Name.Text
                                    }); 
                                }
                                trprocess = new Trprocess
                                {
                                    _Amnt = _Amnt.Text,
                                    radio = false,
                                    pType = 1,
                                    TrTaype = BftUser,
                                    _TranDate = _TranDate,
                                    _Note = _Note.Text
                                };
                                // The date is reset only after trprocess has copied the chosen
                                // date.
                                _TranDate = DateTime.Now;
                                _DatePicker.Date = DateTime.Now;
                                Setting.Settings.Check = "NO";
                                // An older file with the same serial name is deleted first; the
                                // photo is copied byte by byte and the original removed, so it is
                                // in effect moved.
                                if (file != null)
                                {
                                    string dest = DependencyService.Get<ISALocHelper>().GetPath($"{int.Parse(Setting.Settings.SERNO) + 1}.jpg");
                                    if (File.Exists(dest))
                                        File.Delete(dest);
                                    Byte[] dch = File.ReadAllBytes(file.Path);
                                    File.WriteAllBytes(dest, dch);
                                    File.Delete(file.Path);
                                }
                                // Listeners run before the popup is popped, while trprocess is
                                // already set.
                                OnSavedDone();
                                await PopupNavigation.Instance.PopAsync();
                            }
                            else
                            {
                                // A no answer leaves the page open; clearing the selection lets
                                // the same user be chosen again.
                                Search.Focus();
                                list.SelectedItem = null;
                            }
                        }
                    }
                    catch
                    { }
                }
            });
        }
        #endregion
        /// <summary>
        /// Check is set to "NO" whenever the popup goes away, whether saved or not.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Setting.Settings.Check = "NO";
        }
        /// <summary>
        /// Any failure here, such as the currency or user query throwing, is shown as an alert with
        /// the exception message.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                _Amnt.Focus();
                Setting.Settings.Check = "OK";
                // Awaiting the task started in the constructor; if it has already finished this
                // returns at once.
                Curr1 = await _currency;
                _list = await new SARepository<User>(App.Database).GetAllAsync();
                list.IsVisible = false;
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }
        private void _DatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            _TranDate = e.NewDate; 
        }
        private async void Search_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                // Decimal.Parse runs on the text with Arabic-Indic digits turned into ASCII digits.
                // Text it cannot parse throws into the empty catch, and the list is not shown.
                string amt = String.IsNullOrEmpty(_Amnt.Text) ? _Amnt.Text : _Amnt.Text
                    .Replace("٠", "0")
                    .Replace("١", "1")
                    .Replace("٢", "2")
                    .Replace("٣", "3")
                    .Replace("٤", "4")
                    .Replace("٥", "5")
                    .Replace("٦", "6")
                    .Replace("٧", "7")
                    .Replace("٨", "8")
                    .Replace("٩", "9");
                if (String.IsNullOrEmpty(amt) || Decimal.Parse(amt) == Decimal.Zero)
                {
                    _Amnt.Focus();
                    await DisplayAlert(App._resourceApp.GetString("Amount"), App._resourceApp.GetString("enAmount"), App._resourceApp.GetString("ok")); 
                }
                else if (!Setting.Settings.IsBasic && _CurrenBal - Decimal.Parse(amt) < decimal.Zero)
                {
                    _Amnt.Focus();
                    await DisplayAlert(App._resourceApp.GetString("Bal"), App._resourceApp.GetString("_balance") + _Name.Text + App._resourceApp.GetString("Notsuf"), App._resourceApp.GetString("ok"));
                }
                else
                {
                    // Only an amount that is non-zero and, unless IsBasic is set, no larger than
                    // the balance reaches this point. Example: balance 100 and amount 120 gives
                    // -20, so the insufficient balance alert shows instead.
                    list.IsVisible = true;
                    if (string.IsNullOrEmpty(Search.Text))
                    {
                        list.ItemsSource = _list.Where(c => c.Id != 1 && c.Id != 2 && c.Owner == 0 && !c.Name.Equals(_Name.Text)).ToList();
                    }
                    else
                    {
                        list.ItemsSource = _list.Where(c => c.Id != 1 && c.Id != 2 && c.Owner == 0 && !c.Name.Equals(_Name.Text)).Where(a => a.Name.ToLower().Contains(Search.Text.ToLower())).ToList();
                    }
                    // The height comes from the full user count, not the filtered list: 10 users
                    // give (10 - 3) * 40 = 280.
                    list.HeightRequest = (_list.Count - 3) * 40;
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Going back to the amount hides the list, so the amount check in Search_Focused runs
        /// again before users are shown.
        /// </summary>
        private void _Amnt_Focused(object sender, FocusEventArgs e)
        {
            list.IsVisible = false;
        }
    }
}
