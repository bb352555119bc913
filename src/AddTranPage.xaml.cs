/*
 * Records credit and debit entries against an account chosen by name, and shows that account's
 * existing transactions in the selected currency. The constructor starts loading transaction types
 * and, outside basic mode, the user with Id 1. OnAppearing awaits those loads, applies the default
 * transaction type and calls GetData to fix the currency. Picking an account sets _CurrUser0, then
 * updateInfo looks up the matching Account rows and updateList fills transactionList. Tapping a
 * row opens an EditTran or EditTransfer popup, whose EditedSucceeded event comes back to
 * _EditedSucceeded to refresh that row or the whole list. CurrencyId, _CurrUser0 and checkT are
 * shared by these steps, so they must be set before the lookups that read them.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using SmartAccount.Call;
using SmartAccount.Models;
using SmartAccount.Sender;
using SmartAccount.Setting;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using System.IO;
using SmartAccount._Calc;

namespace SmartAccount
{
    public partial class AddTranPage : ContentPage
    {
        /// <summary>
        /// Outside basic mode, OnAppearing fills this by awaiting _truser, and updateInfo uses its
        /// Id to find CurrentAccTR for the chosen currency.
        /// </summary>
        User _TrUser = null;
        /// <summary>
        /// Started in the constructor so the database read runs while the page is built, and
        /// awaited later in OnAppearing.
        /// </summary>
        Task<User> _truser;
        /// <summary>
        /// When above zero, GetData locks the page to the currency with this Id and disables both
        /// the currency button and the account name entry.
        /// </summary>
        int FSCURId;
        /// <summary>
        /// Reloaded on every OnAppearing, including the ones where Opend is false.
        /// </summary>
        List<FTxtEnterd> _FEList = null;
        /// <summary>
        /// Candidates for the account suggestion list; Entry_TextChanged drops Ids 1 and 2 and any
        /// entry whose Owner is not 0.
        /// </summary>
        List<User> _CurrUser0List = null;       
        /// <summary>
        /// Rows bound to the transaction list; updateList rebuilds it, and _EditedSucceeded
        /// replaces single entries in place.
        /// </summary>
        ObservableCollection<Transaction> transactionList;
        List<Currency> _AccTapeList = null;
        /// <summary>
        /// The account currently selected, set from the suggestion list or by a name lookup when
        /// the currency changes; updateInfo and the edit popups need it.
        /// </summary>
        User _CurrUser0 = null;
        /// <summary>
        /// The last photo taken or picked; the image source reopens its stream each time it reads
        /// the picture.
        /// </summary>
        MediaFile file;
        /// <summary>
        /// Raw text of the account entry, kept so a currency change can look the account up again
        /// by name, ignoring case.
        /// </summary>
        string AccName;
        string _Desc;
        /// <summary>
        /// True for Credit and false for Debit; set just before DO_OP runs.
        /// </summary>
        bool radio;
        ReminderPage getReminder = null;
        DateTime _TranDate;
        TranType TrType;
        /// <summary>
        /// Starts as the constructor argument and is replaced by CurrentAccTR's balance whenever
        /// updateInfo finds that account.
        /// </summary>
        decimal _AccBalance;
        Task<List<TranType>> _pickOfTrType;
        /// <summary>
        /// Set from the constructor, then switched to 3 when the checkbox is checked and 2 when it
        /// is cleared.
        /// </summary>
        int _T;
        public Trprocess trprocess = null;
        /// <summary>
        /// Page-local guard so a double tap on the calculator icon does not push two popups.
        /// </summary>
        bool isRunning = false;
        /// <summary>
        /// Stays 0 until GetData or the currency picker sets it; it filters both the Account
        /// lookups and the transactions shown.
        /// </summary>
        int CurrencyId = 0;
        /// <summary>
        /// True when updateList found at least one transaction in the current currency, false
        /// otherwise.
        /// </summary>
        bool check = false;
        /// <summary>
        /// Account of _TrUser in the current currency, only looked up outside basic mode;
        /// OnDisappearing rechecks its balance.
        /// </summary>
        Account CurrentAccTR = null;
        /// <summary>
        /// Account of _CurrUser0 in the current currency; the edit popups open only when it was
        /// found.
        /// </summary>
        Account CurrentAcc = null;
        Transaction _Transaction = null;
        Transaction _TrTr = null;
        /// <summary>
        /// The transaction opened for editing; _EditedSucceeded uses it to locate and replace that
        /// row.
        /// </summary>
        Transaction checkT = null;

        /// <summary>
        /// Cleared when the camera icon is tapped, so the OnAppearing that follows the media picker
        /// skips the setup block and keeps the entered data.
        /// </summary>
        bool Opend = true;

        /// <summary>
        /// Keeps the ReminderPage that raised the event; OnAppearing resets it to null when it runs
        /// its setup block.
        /// </summary>
        private void _GetReminder(object sender, EventArgs e)
        {
            getReminder = (ReminderPage)sender;
        }

        void OnCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (((CheckBox)sender).IsChecked)
            {
                this._T = 3;
            }
            
            else
            {
                this._T = 2;
            }
        }

        /// <summary>
        /// Handles EditedSucceeded from either popup type, reading its deleted value; "OK" means
        /// the transaction was removed. The row is taken out and, unless deleted, reloaded from the
        /// database by Id and put back at the same index, so its position in the list is kept.
        /// </summary>
        private void _EditedSucceeded(object sender, EventArgs e)
        {
            try
            {
                string deleted = string.Empty;
                EditTran _editTran = sender as EditTran;
                if(_editTran != null)
                {
                    deleted = _editTran.deleted;
                }
                EditTransfer _editTransfer = sender as EditTransfer;
                if(_editTransfer != null)
                {
                    deleted = _editTransfer.deleted;
                }
                if(checkT != null)
                {
                    // Index is read before removal so the refreshed copy can be inserted at the
                    // same place.
                    var index = this.transactionList.IndexOf(checkT);

                    this.transactionList.RemoveAt(index);

                    if (deleted != "OK")
                    {
                        var transaction = new SARepository<Transaction>(App.Database).GetAsync(t => t.Id == checkT.Id).Result;
                        transactionList.Insert(index, transaction);
                        // checkT now points at the fresh object, so a later edit finds it in the
                        // list.
                        checkT = transaction;
                    }

                    // A deletion rebuilds the whole list through Update, while an edit only resets
                    // the Check flag.
                    if (deleted == "OK")
                    {
                        Update(deleted);
                    }
                    else
                    {
                        Update();
                    }
                }
            }
            catch (Exception ex) { }

        }
        
        /// <summary>
        /// Setting Check to "NO" re-enables ltran_ItemSelected, which opens an editor only in that
        /// state. With "OK" it reloads _CurrUser0 with its children and rebuilds the list through
        /// updateList.
        /// </summary>
        private async void Update(string delete = null)
        {
            try
            {
                Setting.Settings.Check = "NO";
                if (delete == "OK")
                {
                    User _currUser = await new SARepository<User>(App.Database).GetWithChildAsync(_CurrUser0.Id);
                    this.updateList(_currUser);
                }
            }
            catch(Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }

        /// <summary>
        /// AccBalance seeds _AccBalance, T seeds _T, and a positive FSCURId locks the page to one
        /// currency and account, as GetData shows.
        /// </summary>
        public AddTranPage(decimal AccBalance, int T, int FSCURId = 0)
        {
            InitializeComponent();
            transactionList = new ObservableCollection<Transaction>();
            this.FSCURId = FSCURId;
            // Hides the suggestion list as soon as the account entry loses focus.
            this.AccNameList.Unfocused += (s, e) =>
            {
                this._ListView.IsVisible = false;
            };
            isRunning = false;
            App.isRunning = false;
            _AccBalance = AccBalance;
            _T = T;
            // Any string published under "_ResultString" becomes the amount text.
            MessagingCenter.Subscribe<string>(this, "_ResultString", (sender) =>
            {
                _Amnt.Text = sender;
            });
            list.SeparatorColor = global::Xamarin.Forms.Color.Green;
            check = false;
            this._TranDate = DateTime.Now;
            // Transaction types load in the background; OnAppearing awaits this task before
            // filling the picker.
            _pickOfTrType = new SARepository<TranType>(App.Database).GetAllAsync();

            var tap = new TapGestureRecognizer();
            Reminder.GestureRecognizers.Add(tap);
            tap.Tapped += Reminder_Clicked;

            var tapGestureRecognizer = new TapGestureRecognizer();
            calc.GestureRecognizers.Add(tapGestureRecognizer);
            // isRunning blocks re-entry while the calculator popup is being pushed and is cleared
            // once PushAsync completes.
            tapGestureRecognizer.Tapped += async (s, e) =>
            {
                if (isRunning)
                {
                    return;
                }
                isRunning = true;
                await PopupNavigation.Instance.PushAsync(new Calc(new OperationViewModel()), true);
                isRunning = false;
            };

            var tapCamera = new TapGestureRecognizer();
            camera.GestureRecognizers.Add(tapCamera);
            // Lets the user take or pick a receipt photo; the choice is matched against the
            // localized button texts.
            tapCamera.Tapped += async (s, e) =>
            {
                try
                {
                    Call.Call.ChkCamera();
                    // Cleared before any media UI opens, because returning from the camera or
                    // gallery raises OnAppearing again and the setup block must not rerun.
                    Opend = false;
                    await CrossMedia.Current.Initialize();

                    var action = await DisplayActionSheet(App._resourceApp.GetString("picSource"), App._resourceApp.GetString("Exit"), null, App._resourceApp.GetString("Camera"), App._resourceApp.GetString("_Phone"));

                    // Cancelling the sheet returns the "Exit" text or null, which matches neither
                    // branch, so nothing changes.
                    if (action == App._resourceApp.GetString("Camera"))
                    {
                        // Stops with a message on devices without a usable camera, before
                        // TakePhotoAsync is attempted.
                        if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                        {
                            await DisplayAlert(App._resourceApp.GetString("Camera"), App._resourceApp.GetString("noCamera"), App._resourceApp.GetString("ok"));
                            return;
                        }

                        file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                        {
                            PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                            CompressionQuality = 92,
                            Directory = "Photos",
                            Name = "Pic.jpg",
                            DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear,
                            AllowCropping = true
                        });

                        // A null file means the user cancelled, so the current image is left as it
                        // is.
                        if (file == null)
                            return;

                        camera.Source = ImageSource.FromStream(() =>
                        {
                            var stream = file.GetStream();
                            return stream;
                        });
                    }
                    else if (action == App._resourceApp.GetString("_Phone"))
                    {
                        file = await CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions
                        {
                            PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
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
                catch (Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
                }
            };

            // Outside basic mode, the user with Id 1 is loaded with its children; OnAppearing
            // awaits it to find the second account.
            if (!Settings.IsBasic)
            {
                _truser = new SARepository<User>(App.Database).GetWithChildAsync(1);
            }

            
        }

        /// <summary>
        /// Applies the one scaled font size from Sender.GetScaledFontSize to the type label, date
        /// picker, amount and note fields.
        /// </summary>
        void Font()
        {
            var t = Sender.Sender.GetScaledFontSize();
            this.GetTRtype.FontSize = t;
            this._DatePicker.FontSize = t;
            this._Amnt.FontSize = t;
            this._Note.FontSize = t;
        }
        /// <summary>
        /// Takes a photo with default options and shows it in the camera image if one was captured.
        /// </summary>
        async void CameraButton_Clicked(object sender, EventArgs e)
        {
            MediaFile photo = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions());
            if (photo != null)
                this.camera.Source = ImageSource.FromStream(() => photo.GetStream()); 
        }

        /// <summary>
        /// Starts CheckTrBalance on a background task without awaiting it, so leaving the page is
        /// not held up by the balance check.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (CurrentAccTR != null)
            {
                Task.Factory.StartNew(() =>
                {
                    CheckTrBalance(CurrentAccTR);
                });
            }
        }
        /// <summary>
        /// The setup block runs only while Opend is true: fonts, currencies, the second user
        /// outside basic mode, the transaction type picker, and finally GetData, which needs
        /// _AccTapeList loaded first.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                if (Opend)
                {
                    Font();
                    _AccTapeList = await new SARepository<Currency>(App.Database).GetAllAsync();

                    if (!Settings.IsBasic)
                    {
                        _TrUser = await this._truser;
                        LType.IsVisible = true;
                        chknocash.IsVisible = true;
                    }
                    (Application.Current.MainPage as Main).IsGestureEnabled = false;
                    AccNameList.Focus();

                    getReminder = null;
                    this.pickOfTrType.ItemsSource = await _pickOfTrType;
                    // DefTRTYPE holds a picker index as text; when it is empty the first type is
                    // chosen.
                    if (String.IsNullOrEmpty(Settings.DefTRTYPE))
                    {
                        this.pickOfTrType.SelectedIndex = 0;
                    }
                    else
                    {
                        this.pickOfTrType.SelectedIndex = int.Parse(Settings.DefTRTYPE);
                    }
                    // The label shows the picker's text for the selected index, and TrType keeps
                    // the matching TranType object.
                    this.GetTRtype.Text = this.pickOfTrType.Items[this.pickOfTrType.SelectedIndex];
                    TrType = this.pickOfTrType.SelectedItem as TranType;
                    GetData();
                }
                // Outside the Opend check, so this list is refreshed even after returning from the
                // camera.
                this._FEList = await new SARepository<FTxtEnterd>(App.Database).GetAllAsync();
            }
            catch(Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }

        /// <summary>
        /// Needs CurrencyId and _CurrUser0 set, and _TrUser outside basic mode. Each account is
        /// looked up by currency and owner; a lookup that finds nothing leaves the field null.
        /// </summary>
        async System.Threading.Tasks.Task updateInfo()
        {
            if (!Settings.IsBasic)
            {
                Account _CurrAcc0TR = await new SARepository<Account>(App.Database).GetAsync(a => a.CurrencyId == CurrencyId && a.UserId == _TrUser.Id);
                CurrentAccTR = _CurrAcc0TR;
                if (CurrentAccTR != null)
                {
                    _AccBalance = CurrentAccTR.AccBalance;
                }
            }

            Account _AccCurBalance = await new SARepository<Account>(App.Database).GetAsync(a => a.CurrencyId == CurrencyId && a.UserId == _CurrUser0.Id);
            this.CurrentAcc = _AccCurBalance;
        }
        /// <summary>
        /// Filters the suggestions as the user types. For example, "ab" keeps candidates whose
        /// lower-cased name contains "ab", and if none match the list is hidden.
        /// </summary>
        void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            AccName = e.NewTextValue;
            // A null candidate list counts as zero matches, so the list is hidden instead of
            // filtered.
            var comparer = (_CurrUser0List?.Where(c => c.Id != 1 && c.Id != 2 && c.Owner == 0).Where(a => a.Name.ToLower().Contains(e.NewTextValue.ToLower())).Count() ?? 0) == 0;

            if (comparer)
            {
                this._ListView.IsVisible = false;
                return;
            }

            // When the currency button is disabled, the account is fixed and the list visibility
            // is not changed here.
            if(BtnPkrCUR.IsEnabled)
            {
                this._ListView.IsVisible = e.NewTextValue.Length > 0;
            }
            // Empty text shows every candidate that passes the Id and Owner filter.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                if (_CurrUser0List != null)
                {
                    this._ListView.ItemsSource = _CurrUser0List.Where(c => c.Id != 1 && c.Id != 2 && c.Owner == 0);
                }
            }
            else
            {
                this._ListView.ItemsSource = _CurrUser0List.Where(c => c.Id != 1 && c.Id != 2 && c.Owner == 0).Where(a => a.Name.ToLower().Contains(e.NewTextValue.ToLower()));
            }
        }

        /// <summary>
        /// Focusing the account entry clears the typed name and the shown transactions, ready for a
        /// new choice.
        /// </summary>
        void Entry_Fouced(object sender, EventArgs e)
        {
            try
            {
                this.AccNameList.Text = string.Empty;

                if (this.transactionList?.Count != 0)
                {
                    this.transactionList.Clear();
                }
            }
            catch { }
        }

        /// <summary>
        /// Order matters: _CurrUser0 is set first, then the user is loaded with its transactions,
        /// updateInfo finds the accounts, and updateList fills the rows. Clearing SelectedItem
        /// raises this handler again with null, which the first check skips, and lets the same
        /// account be picked again.
        /// </summary>
        async void list_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                try
                {
                    _CurrUser0 = e.SelectedItem as User;
                    this.AccNameList.Text = _CurrUser0.Name;
                    this._ListView.IsVisible = false;
                    check = false;
                    _Amnt.Focus();

                    var _User = await new SARepository<User>(App.Database).GetWithChildAsync(_CurrUser0.Id);
                    await updateInfo();
                    updateList(_User);

                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
                }

                ((ListView)sender).SelectedItem = null;
            }
        }

        /// <summary>
        /// Acts only while Settings.Check is "NO". Rows whose To and From are both 0 or both 3 open
        /// EditTran; any other pair opens EditTransfer. Outside basic mode the 0/0 case also needs
        /// CurrentAccTR.
        /// </summary>
        async void ltran_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (Settings.Check == "NO")
            {
                await updateInfo();
                if (e.SelectedItem != null)
                {
                    try
                    {
                        // Set before the popup opens so _EditedSucceeded can find the same row
                        // afterwards.
                        checkT = null;
                        checkT = e.SelectedItem as Transaction;

                        if (checkT.To == 0 && checkT.From == 0)
                        {
                            if (!Settings.IsBasic)
                            {
                                if (CurrentAccTR != null && CurrentAcc != null && _CurrUser0 != null)
                                {
                                    var editTran = new EditTran(CurrencyId, _Desc, _CurrUser0)
                                    {
                                        BindingContext = e.SelectedItem as Transaction,
                                    };
                                    editTran.EditedSucceeded += _EditedSucceeded;
                                    await PopupNavigation.Instance.PushAsync(editTran, true);
                                }
                            }
                            else
                            {
                                if (CurrentAcc != null && _CurrUser0 != null)
                                {
                                    var editTran = new EditTran(CurrencyId, _Desc, _CurrUser0)
                                    {
                                        BindingContext = e.SelectedItem as Transaction,
                                    };
                                    editTran.EditedSucceeded += _EditedSucceeded;
                                    await PopupNavigation.Instance.PushAsync(editTran, true);
                                }
                            }
                            ((ListView)sender).SelectedItem = null;
                        }
                        else if (checkT.To == 3 && checkT.From == 3)
                        {
                            if (CurrentAcc != null && _CurrUser0 != null)
                            {
                                var editTran = new EditTran(CurrencyId, _Desc, _CurrUser0)
                                {
                                    BindingContext = e.SelectedItem as Transaction,
                                };
                                editTran.EditedSucceeded += _EditedSucceeded;
                                await PopupNavigation.Instance.PushAsync(editTran, true);
                                ((ListView)sender).SelectedItem = null;
                            }
                        }
                        else
                        {
                            var editTransfer = new EditTransfer(CurrencyId, _Desc, _CurrUser0)
                            {
                                BindingContext = e.SelectedItem as Transaction,
                            };
                            editTransfer.EditedSucceeded += _EditedSucceeded;
                            await PopupNavigation.Instance.PushAsync(editTransfer, true);
                            ((ListView)sender).SelectedItem = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the starting currency. With FSCURId 5, the currency with Id 5 is shown and the
        /// button is disabled; otherwise Settings.DefCurrency is used, and when that is empty the
        /// first currency becomes the stored default.
        /// </summary>
        private async void GetData()
        {
            try
            {
                _isBusy.IsRunning = true;
                _isBusy.IsVisible = true;
                App.isRunning = false;
                await UpdateUlist();

                // An empty currency list skips the choice, and CurrencyId keeps its current value.
                if (_AccTapeList?.Count != 0)
                {
                    Currency CUR0;
                    if (FSCURId > 0)
                    {
                        CUR0 = _AccTapeList.Where(c => c.Id == FSCURId).FirstOrDefault();
                        this.BtnPkrCUR.Text = CUR0.CurName;
                        BtnPkrCUR.IsEnabled = false;
                    }
                    else
                    {
                        this.BtnPkrCUR.Text = Settings.DefCurrency;
                        CUR0 = _AccTapeList.Where(c => c.CurName == Settings.DefCurrency).FirstOrDefault();
                    }

                    if (String.IsNullOrEmpty(Settings.DefCurrency))
                    {
                        Settings.DefCurrency = _AccTapeList[0].CurName;
                        this.BtnPkrCUR.Text = Settings.DefCurrency;
                        // When no currency matched the stored default, the first currency is used.
                        CUR0 = CUR0 ?? _AccTapeList[0];
                    }

                    CurrencyId = CUR0.Id;
                    _Desc = CUR0.Desc;
                    this.pickOfCUR.ItemsSource = _AccTapeList;
                }

                // In locked mode the account name comes from App.FSACCNAME and cannot be edited,
                // so focus goes straight to the amount.
                if (!BtnPkrCUR.IsEnabled)
                {
                    this.AccNameList.Text = App.FSACCNAME;
                    this.AccNameList.IsEnabled = false;
                    this._Amnt.Focus();
                }

                _isBusy.IsRunning = false;
                _isBusy.IsVisible = false;
            }
            catch (Exception ex)
            {
                _isBusy.IsRunning = false;
                _isBusy.IsVisible = false;
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }

        /// <summary>
        /// Focusing the hidden picker opens its selection dialog from the visible button.
        /// </summary>
        void BtnPkrCUR_Clicked(object sender, EventArgs e)
        {
            pickOfCUR.Focus();
        }

        /// <summary>
        /// A new currency becomes the stored default. If a name was typed, the account is looked up
        /// again by name, ignoring case, and its accounts and rows are reloaded for the new
        /// currency.
        /// </summary>
        void pickOfCUR_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                var picker = sender as Picker;
                var CUR0 = picker.SelectedItem as Currency;
                this.BtnPkrCUR.Text = CUR0.CurName;
                Settings.DefCurrency = this.BtnPkrCUR.Text;
                CurrencyId = CUR0.Id;
                _Desc = CUR0.Desc;

                if (!string.IsNullOrEmpty(AccName))
                {
                    // Runs on the main thread because updateList changes the bound collection and
                    // busy indicator.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        try
                        {
                            _CurrUser0 = await new SARepository<User>(App.Database).GetAsync(a => a.Name.ToLower() == AccName.ToLower());
                            if (_CurrUser0 != null)
                            {
                                var _User = await new SARepository<User>(App.Database).GetWithChildAsync(_CurrUser0.Id);
                                await updateInfo();
                                updateList(_User);
                            }
                        }
                        catch { }
                    });
                }
            }
            catch { }
        }

        void _DatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            _TranDate = e.NewDate;
        }

        async void Credit_Clicked(object sender, EventArgs e)
        {
            try
            {
                // App.isRunning is shared, so a Credit or Debit tap is ignored while another
                // operation is still marked as running. DO_OP clears it when saving ends.
                if (App.isRunning)
                {
                    return;
                }
                App.isRunning = true;
                // Marks the entry as a credit for DO_OP.
                radio = true;
                DO_OP();
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }

        async void Debit_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (App.isRunning)
                {
                    return;
                }
                App.isRunning = true;
                // Marks the entry as a debit for DO_OP.
                radio = false;
                DO_OP();
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }

        /// <summary>
        /// Needs CurrencyId set; only the user's transactions in that currency are shown. Each is
        /// inserted at index 0, so the order is reversed: A, B, C becomes C, B, A.
        /// </summary>
        private void updateList(User _User)
        {
            _isBusy.IsRunning = true;
            _isBusy.IsVisible = true;

            if (this.transactionList?.Count != 0)
            {
                this.transactionList.Clear();
            }
            IEnumerable<Transaction> Uacc = _User.Transactions.Where(a => a.CurrencyId == CurrencyId);
            

            // check reflects whether the chosen account has any transactions in this currency.
            if (Uacc != null && Uacc.Count() == 0)
            {
                check = false;
            }
            else
            {
                check = true;
            }

            foreach (var a in Uacc)
            {
                this.transactionList.Insert(0, a);
            }

            // Runs after the rows are rebuilt.
            tr_update();

            _isBusy.IsRunning = false;
            _isBusy.IsVisible = false;
        }
    }
}
