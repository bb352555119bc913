/*
 * Collects one transaction: amount, date, transaction type, note, an optional photo and an
 * optional reminder. Tapping Credit or Debit runs DO_OP, which validates the input, saves any
 * pending reminder and stores the photo under the next serial number. It then puts the result in
 * the public trprocess field and raises SavedSucceeded; leaving the page with trprocess still null
 * raises SavedCanceled instead. State is shared through App.isRunning, which blocks repeated
 * saves, and through Settings values: Check, SERNO, DefTRTYPE and IsBasic. Typing "/" in the note
 * opens a list of stored text shortcuts that can be inserted.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using SmartAccount.Call;
using SmartAccount.Models;
using SmartAccount.Sender;
using SmartAccount.Setting;
using SmartAccount._Calc;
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
    public partial class AddTran
    {
        /// <summary>
        /// Photo picked from the camera or the gallery. DO_OP copies it to "(SERNO + 1).jpg" and
        /// deletes the picked file.
        /// </summary>
        private MediaFile file;
        private string AccName;
        /// <summary>
        /// True for Credit and false for Debit. It is set just before DO_OP runs, which reads it
        /// for the note suffix and the balance check.
        /// </summary>
        private Boolean radio;
        /// <summary>
        /// Non-null only after the reminder popup raised SavedSucceeded. In that case DO_OP stores
        /// a TReminder with this transaction's note.
        /// </summary>
        private ReminderPage getReminder;
        public event EventHandler SavedSucceeded;
        public event EventHandler SavedCanceled;
        private void OnSavedDone()
        {
            SavedSucceeded?.Invoke(this, EventArgs.Empty);
        }
        private void OnSavedCancel()
        {
            SavedCanceled?.Invoke(this, EventArgs.Empty);
        }
        private void _GetReminder(object sender, EventArgs e)
        {
            // Subscribed only in Reminder_Clicked, so the sender is the ReminderPage pushed there.
            getReminder = (ReminderPage)sender;
        }
        /// <summary>
        /// Starts as the current time, follows the date picker, and is reset to now after each
        /// save.
        /// </summary>
        private DateTime _TranDate;
        private TranType TrType;
        /// <summary>
        /// Used only outside basic mode, where a debit larger than this balance is refused unless
        /// _T is 3.
        /// </summary>
        private decimal _AccBalance;
        /// <summary>
        /// Started in the constructor and awaited in OnAppearing, so the type list loads while the
        /// page is being built.
        /// </summary>
        Task<List<TranType>> _pickOfTrType;
        private int _T;
        /// <summary>
        /// Null until a save succeeds. OnDisappearing treats null as a cancel.
        /// </summary>
        public Trprocess trprocess;
        public AddTran(decimal AccBalance, int T,string accName)
        {
            InitializeComponent();
            AccName = accName;
            // The local isRunning guards the calculator and reminder popups, while App.isRunning
            // guards Credit and Debit. Both start cleared.
            isRunning = false;
            App.isRunning = false;
            _AccBalance = AccBalance;
            _T = T;
            // The calculator sends its result under "_ResultString", and that text replaces
            // whatever amount was entered.
            MessagingCenter.Subscribe<string>(this, "_ResultString", (sender) =>
            {
                _Amnt.Text = sender;

            });

            _TranDate = DateTime.Now;
            // The shortcut list belongs to the note entry, so it is hidden once the note loses
            // focus.
            _Note.Unfocused += (s, e) =>
            {
                _ListView.IsVisible = false;
            };
            _pickOfTrType = new SARepository<TranType>(App.Database).GetAllAsync();

            var tapGestureRecognizer = new TapGestureRecognizer();
            Reminder.GestureRecognizers.Add(tapGestureRecognizer);
            tapGestureRecognizer.Tapped += Reminder_Clicked;

            var tapGestureRecognizer1 = new TapGestureRecognizer();
            calc.GestureRecognizers.Add(tapGestureRecognizer1);
            // isRunning is shared with Reminder_Clicked, so a tap here is ignored while either
            // handler is between its guard and the end of PushAsync.
            tapGestureRecognizer1.Tapped += async (s, e) =>
            {
                if (isRunning) return;
                isRunning = true;
                var result = new OperationViewModel();

                await PopupNavigation.Instance.PushAsync(new Calc(result));

                isRunning = false;
            };

            var tapGestureRecognizercamera = new TapGestureRecognizer();
            camera.GestureRecognizers.Add(tapGestureRecognizercamera);
            tapGestureRecognizercamera.Tapped += async (s, e) =>
            {
                try
                {
                    // Any exception thrown by the camera check or the plugin setup ends up in the
                    // catch below and is shown as an alert.
                    Call.Call.ChkCamera();

                    await CrossMedia.Current.Initialize();
                    // The cases below compare against the same localized strings used as the
                    // button labels, so the match follows the current language.
                    string action = await DisplayActionSheet(App._resourceApp.GetString("picSource"), App._resourceApp.GetString("Exit"), null, new string[] { App._resourceApp.GetString("Camera"), App._resourceApp.GetString("_Phone") });

                    switch (action)
                    {
                        // A pattern with "when" is used because the localized labels are not
                        // constants and cannot be case labels.
                        case var value when value == App._resourceApp.GetString("Camera"):
                            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                            {
                                await DisplayAlert(App._resourceApp.GetString("Camera"), App._resourceApp.GetString("noCamera"), App._resourceApp.GetString("ok"));
                                return;
                            }

                            // Takes a small rear-camera photo at quality 92 with cropping allowed,
                            // stored as Photos/Pic.jpg by the plugin.
                            file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                            {
                                PhotoSize = PhotoSize.Small,
                                CompressionQuality = 92,
                                Directory = "Photos",
                                Name = "Pic.jpg",
                                DefaultCamera = CameraDevice.Rear,
                                AllowCropping = true

                            });

                            // A null result means no photo was taken. The handler returns, leaving
                            // the preview as it was, though file is now null.
                            if (file == null)
                                return;
                            // The lambda reopens the file stream each time the image source loads
                            // it.
                            camera.Source = ImageSource.FromStream(() =>
                            {
                                var stream = file.GetStream();
                                return stream;


                            }); break;
                        case var value when value == App._resourceApp.GetString("_Phone"):

                            file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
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

                            break;

                    }


                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
                }


            };



        }
        /// <summary>
        /// Applies the scaled font size to the four input controls. It is called on every
        /// appearance.
        /// </summary>
        private void Font()
        {

            var size = Sender.Sender.GetScaledFontSize();
            GetTRtype.FontSize = size;
            _DatePicker.FontSize = size;
            _Amnt.FontSize = size;
            _Note.FontSize = size;
        }
        /// <summary>
        /// Shows a default-option photo in the preview only; file is not set, so DO_OP does not
        /// store this photo.
        /// </summary>
        private async void CameraButton_Clicked(object sender, EventArgs e)
        {
            var photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions());

            if (photo != null)
            {
                camera.Source = ImageSource.FromStream(() =>
                {
                    return photo.GetStream();
                });
            }

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Settings.Check is "OK" only from OnAppearing until a save or until the page
            // disappears.
            Settings.Check = "NO";
            // Closed without a save: the opener is told through SavedCanceled.
            if (trprocess == null) OnSavedCancel();
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                Font();
               _Amnt.Focus();
                Settings.Check = "OK";
                getReminder = null;
                // On later appearances the task has already completed and returns the same list.
                pickOfTrType.ItemsSource = await _pickOfTrType;
                if (string.IsNullOrEmpty(Settings.DefTRTYPE))
                {
                    pickOfTrType.SelectedIndex = 0;

                }
                else
                {
                    // DefTRTYPE holds the index last chosen in pickOfTrType_SelectedIndexChanged.
                    // Changing SelectedIndex raises that handler, which sets TrType.
                    pickOfTrType.SelectedIndex = int.Parse(Settings.DefTRTYPE);
                }
                // Mirrors the selected type's display text into the tappable GetTRtype label.
                GetTRtype.Text = pickOfTrType.Items[pickOfTrType.SelectedIndex];
                // Shortcut list that Entry_TextChanged filters. Until this load finishes, _FEList
                // is null.
                _FEList = await new SARepository<FTxtEnterd>(App.Database).GetAllAsync();
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }
       
        private void _DatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            _TranDate = e.NewDate;
        }
        private async void Credit_Clicked(object sender, EventArgs e)
        {
            

            try
            {
                // App.isRunning is shared across pages and blocks a second Credit or Debit tap.
                // DO_OP clears the flag when saving ends.
                if (App.isRunning)
                    return;
                App.isRunning = true;
                radio = true;
                // DO_OP is async void and not awaited. It handles its own errors and clears
                // App.isRunning in its finally block.
                DO_OP();
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }
        private async void Debit_Clicked(object sender, EventArgs e)
        {

            try
            {
                if (App.isRunning)
                    return;
                App.isRunning = true;
                // false marks a debit, which DO_OP checks against the account balance outside
                // basic mode.
                radio = false;
                DO_OP();
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }



        }
/// <summary>
/// Normalizes the amount, then validates and builds the Trprocess along one of two branches. The
/// basic branch always uses pType 2 and has no balance check. The other branch uses _T and refuses
/// debits that exceed the balance. Each exit hides the busy indicator.
/// </summary>
private async void DO_OP()
        {
            try
            {
                // A null note becomes a single space, so the concatenations and the Properties key
                // below always have text.
                _Note.Text = _Note.Text ?? " ";
                // Stores the note in the app property dictionary, keyed by its own text.
                Application.Current.Properties[_Note.Text] = _Note.Text;

                // Arabic-Indic digits are mapped to ASCII before parsing. For example, "١٢٥"
                // becomes "125", is parsed as 125 and is re-shown through App.AmtFormat. Text that
                // does not parse throws into the outer catch, and an empty amount becomes null.
                _Amnt.Text = !string.IsNullOrEmpty(_Amnt.Text) ? string.Format(App.AmtFormat, decimal.Parse(_Amnt.Text.Replace("٠", "0").Replace("١", "1").Replace("٢", "2").Replace("٣", "3").Replace("٤", "4").Replace("٥", "5").Replace("٦", "6").Replace("٧", "7").Replace("٨", "8").Replace("٩", "9"))) : null;





                _isBusy.IsRunning = true;
                _isBusy.IsVisible = true;
                if (Settings.IsBasic == true)
                {

                    // -1 means no transaction type is selected.
                    if (pickOfTrType.SelectedIndex == -1)
                    {
                        await DisplayAlert(App._resourceApp.GetString("trType"), App._resourceApp.GetString("trType"), App._resourceApp.GetString("ok"));
                        _isBusy.IsRunning = false;
                        _isBusy.IsVisible = false;
                        return;
                    }
                    else if (string.IsNullOrEmpty(_Amnt.Text) || decimal.Parse(_Amnt.Text) == 0)
                    {
                        await DisplayAlert(App._resourceApp.GetString("Amount"), App._resourceApp.GetString("enAmount"), App._resourceApp.GetString("ok"));
                        _Amnt.Focus();
                        _isBusy.IsRunning = false;
                        _isBusy.IsVisible = false;

                        return;
                    }
                    else
                    {
                        // Appends the localized Credit or Debit label and the amount to the note.
                        // For example, note "Rent" with amount "125" gives "Rent(" + Debit label +
                        // " : 125)".
                        string NOT = radio == true ? _Note.Text + "(" + App._resourceApp.GetString("Credit") + " : " + _Amnt.Text + ")" : _Note.Text + "(" + App._resourceApp.GetString("Debit") + " : " + _Amnt.Text + ")";
                        trprocess = null;
                        if (getReminder!=null)
                        {
                            // The reminder page was created with SERNO + 1, the same number the
                            // photo below is saved under.
                            await new SARepository<TReminder>(App.Database).SaveEntityAsync(new TReminder
                            {
                                Id = getReminder.VNO,
                                Date = getReminder._TranDate,
                                Note = NOT,
                                AccName = AccName
                            });
                            // Only on iOS does the platform helper's TReminder get called after
                            // the reminder is saved.
                            if (Device.RuntimePlatform == "iOS")
                            {
                                DependencyService.Get<ISALocHelper>().TReminder();
                            }
                        }
                        // Basic mode records every transaction with pType 2, whatever _T was
                        // passed in.
                        trprocess = new Trprocess
                        {
                            _Amnt = _Amnt.Text,
                            pType = 2,
                            TrTaype = TrType,
                            radio = radio,
                            _TranDate = _TranDate,
                            _Note = _Note.Text

                        };
                        // The date is reset so the next entry starts from the current day.
                        _TranDate = DateTime.Now;

                        _DatePicker.Date = DateTime.Now;
                        Settings.Check = "NO";
                        if (file != null)
                        {
                            // The target name is the next serial number. For example, SERNO "41"
                            // gives "42.jpg". Any existing file with that name is deleted before
                            // the bytes are copied, and a non-numeric SERNO throws.
                            string filePath = DependencyService.Get<ISALocHelper>().GetPath((int.Parse(Settings.SERNO) + 1).ToString() + ".jpg");
                            if (File.Exists(filePath))
                            {
                                File.Delete(filePath);
                            }

                            // Read data stream from MediaFile
                            byte[] newData = System.IO.File.ReadAllBytes(file.Path);

                            // Copy data stream to new file
                            File.WriteAllBytes(filePath, newData);

                            // Delete old MediaFile
                            File.Delete(file.Path);
                        }
                        // Raised after trprocess is set, so handlers can read the finished
                        // transaction.
                        OnSavedDone();
                        // Closes any popups still on the stack, such as the reminder or
                        // calculator.
                        if (PopupNavigation.Instance.PopupStack.Count != 0)
                        {
                            await PopupNavigation.Instance.PopAllAsync();
                        }


                    }
                }
                else
                {
                    if (pickOfTrType.SelectedIndex == -1)
                    {
                        await DisplayAlert(App._resourceApp.GetString("trType"), App._resourceApp.GetString("trType"), App._resourceApp.GetString("ok"));
                        _isBusy.IsRunning = false;
                        _isBusy.IsVisible = false;
                        return;
                    }
                    else if (string.IsNullOrEmpty(_Amnt.Text) || decimal.Parse(_Amnt.Text) == 0)
                    {
                        await DisplayAlert(App._resourceApp.GetString("Amount"), App._resourceApp.GetString("enAmount"), App._resourceApp.GetString("ok"));
                        _Amnt.Focus();
                        _isBusy.IsRunning = false;
                        _isBusy.IsVisible = false;

                        return;
                    }

                    else if (_AccBalance - decimal.Parse(_Amnt.Text) < 0 && radio == false && _T != 3)
                    {
                        await DisplayAlert(App._resourceApp.GetString("Bal"), App._resourceApp.GetString("Boxbal"), App._resourceApp.GetString("ok"));
                        _isBusy.IsRunning = false;
                        _isBusy.IsVisible = false;
                        return;
                    }
                    else
                    {
                        // Failures while saving are reported here. Control then falls through to
                        // the busy reset after the branches.
                        try
                        {
                            string NOT = radio == true ? _Note.Text + "(" + App._resourceApp.GetString("Credit") + " : " + _Amnt.Text + ")" : _Note.Text + "(" + App._resourceApp.GetString("Debit") + " : " + _Amnt.Text + ")";
                            if (getReminder != null)
                            {
                                await new SARepository<TReminder>(App.Database).SaveEntityAsync(new TReminder
                                {
                                    Id = getReminder.VNO,
                                    Date = getReminder._TranDate,
                                    Note = NOT,
                                    AccName = AccName
                                });
                                if (Device.RuntimePlatform == "iOS")
                                {
                                    DependencyService.Get<ISALocHelper>().TReminder();
                                }
                            }
                            // Cleared first so that trprocess stays null if building the
                            // transaction throws.
                            trprocess = null;
                            // Outside basic mode the transaction carries the _T passed to the
                            // constructor as its pType.
                            trprocess = new Trprocess
                            {
                                _Amnt = _Amnt.Text,
                                pType = _T,
                                TrTaype = TrType,
                                radio = radio,
                                _TranDate = _TranDate,
                                _Note = _Note.Text

                            };

                            _TranDate = DateTime.Now;

                            _DatePicker.Date = DateTime.Now;
                            Settings.Check = "NO";
                            if (file != null)
                            {
                                string filePath = DependencyService.Get<ISALocHelper>().GetPath((int.Parse(Settings.SERNO) + 1).ToString() + ".jpg");
                                if (File.Exists(filePath))
                                {
                                    File.Delete(filePath);
                                }

                                // Read data stream from MediaFile
                                byte[] newData = System.IO.File.ReadAllBytes(file.Path);

                                // Copy data stream to new file
                                File.WriteAllBytes(filePath, newData);

                                // Delete old MediaFile
                                File.Delete(file.Path);
                            }
                            OnSavedDone();
                            if (PopupNavigation.Instance.PopupStack.Count != 0)
                            {
                                await PopupNavigation.Instance.PopAllAsync();
                            }

                        }
                        catch (Exception ex)
                        {
                            _isBusy.IsRunning = false;
                            _isBusy.IsVisible = false;
                            await DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));

                        }
                    }
                }
                // Reached after a successful save or after the inner catch. The validation exits
                // return before this line.
                _isBusy.IsRunning = false;
                _isBusy.IsVisible = false;
            }
            catch (Exception ex)
            {
                _isBusy.IsRunning = false;
                _isBusy.IsVisible = false;
                await DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));

            }
            finally
            {
                // Runs on every path, including the validation returns, so Credit and Debit become
                // usable again.
                App.isRunning = false;
            }
        }

        private void GetTRtype_Clicked(object sender, EventArgs e)
        {
            // Focusing the picker opens its list when the GetTRtype label is tapped.
            pickOfTrType.Focus();
        }
        private bool isRunning;
        /// <summary>
        /// Opens the reminder popup for the next serial number. When that popup raises
        /// SavedSucceeded, _GetReminder records it so DO_OP saves the reminder with the
        /// transaction.
        /// </summary>
        private async void Reminder_Clicked(object sender, EventArgs e)
        {
            if (isRunning)
                return;

            isRunning = true;
            // Any reminder from an earlier popup is dropped before a new one is opened.
            getReminder = null;
            var result = new ReminderPage(int.Parse(Settings.SERNO) + 1);
            result.SavedSucceeded += _GetReminder;
            await PopupNavigation.Instance.PushAsync(result);


            isRunning = false;
        }

        /// <summary>
        /// Keeps TrType, the label text and the saved default index in step with the picker. The
        /// saved index is reused on the next OnAppearing.
        /// </summary>
        private void pickOfTrType_SelectedIndexChanged(object sender, EventArgs e)
        {
            Picker picker = sender as Picker;
            TrType = picker.SelectedItem as TranType;
            GetTRtype.Text = TrType.Tran_Type;
            Settings.DefTRTYPE = pickOfTrType.SelectedIndex.ToString();
        }


        private List<FTxtEnterd> _FEList;
        /// <summary>
        /// A "/" in the note opens the shortcut list. If the first "/" is the last character, the
        /// whole list is shown. A space right after "/" is removed from the end of the text. Text
        /// after "/" that matches no shortcut name makes the list hide and removes every "/" from
        /// the text. Otherwise the list shows the names containing that text, ignoring case. Any
        /// exception, such as _FEList still being null, is ignored.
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


                        if (e.NewTextValue.Count() == 1 || e.NewTextValue.Substring(e.NewTextValue.IndexOf("/")).Length == 1)
                        {

                            _ListView.ItemsSource = _FEList;
                        }
                        else
                        {
                            // For example, "Pay /ren" gives "ren", so only shortcuts whose names
                            // contain "ren" are listed.
                            var result = e.NewTextValue.Substring(e.NewTextValue.IndexOf("/") + 1);

                            if (result?.Substring(0, 1) == " ")
                            {
                                // Setting the text raises TextChanged again with the shortened
                                // value.
                                _Note.Text = e.NewTextValue.Remove(e.NewTextValue.Length - 1);
                                return;
                            }

                            else if (_FEList?.Where(item => item.Name.ToLower().Contains(result.ToLower())).Count() == 0)
                            {
                                _ListView.IsVisible = false;
                                // Removes every "/" in the note, not only the one that opened the
                                // list.
                                _Note.Text = e.NewTextValue.Replace("/", "");
                            }

                            else
                            {
                                _ListView.ItemsSource = _FEList.Where(item => item.Name.ToLower().Contains(result.ToLower()));
                            }
                        }
                    }
                }

                else
                {
                    _ListView.IsVisible = false;
                }
               
            }
            catch
            {
            }
        }
        /// <summary>
        /// Replaces the text from the first "/" onward with the chosen shortcut's Detial. The
        /// selection is then cleared so the same shortcut can be picked again; the null selection
        /// that follows is ignored by the check below.
        /// </summary>
        private async void list_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                try
                {
                    FTxtEnterd customer = e.SelectedItem as FTxtEnterd;
                    // The "/" that opened the list and the letters typed after it are replaced
                    // by the chosen shortcut's Detial.
                    _Note.Text=_Note.Text.Remove(_Note.Text.IndexOf("/")) + customer.Detial;
                    _ListView.IsVisible = false;
                   

                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
                }

                ((ListView)sender).SelectedItem = null;
            }
        }
      
    }
}
