/*
 * Builds the page for entering a transaction against an account, with date limits taken from the
 * active user profile. One constructor fills the form from the state of a cash-memo page. The
 * other takes an account code, name, amount and type: it records the account among the profile's
 * recent parent and child names, picks a starting transaction code from settings or the database,
 * and applies dark-theme colours. Date-picker handlers keep the allowed date range tied to the
 * profile's offline date and period. OnAppearing resets three stored code settings to "0" and
 * reloads data; saving is handed to SaveTran.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Markup;
using static SmartAccount.Pages.HomePage;
using SmartAccount.Models;
using System.IO;
using Plugin.Media.Abstractions;
using Plugin.Media;
using System.Text;
using iTextSharp.text.pdf;
using SmartAccount.Services;
using Spire.Xls;
using viewModel;
using SmartAccount.Data;
using Xamarin.Forms.PlatformConfiguration;
using Plugin.FilePicker;
using iTextSharp.text.html.simpleparser;
using viewmodels;
using SmartAccount.CustomControls;
using SmartAccount.Styles;
using System.Data;
using System.Collections;
using SQLite;
using Plugin.CurrentActivity;
using Plugin.Settings;
using Plugin.FilePicker.Abstractions;
using static Android.App.ActivityManager;
using Android.App;
using System.Security.Cryptography;
using SmartAccount.ObjectClasses;
using SmartAccount.Pages;
using Xamarin.Essentials;

namespace SmartAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddTranPage : ContentPage
    {
        /// <summary>
        /// The active profile is read once, when the page is created; the image code uses this
        /// snapshot, while other steps call GetActiveProfile again and may see later changes.
        /// </summary>
        User user = User.GetActiveProfile();
        public ArrayList list_Month = new ArrayList();
        public decimal TrVal;
        string note;
        /// <summary>
        /// Parameterless constructor that fills the form from the transaction type and code held by
        /// a cash-memo page, and sets a phone list layout when the stored device type is "Phone".
        /// </summary>
        public AddTranPage()
        {

            // Named controls are only available after InitializeComponent, so it must run before
            // any of them is touched.
            InitializeComponent();

            BindingContext = this;

            // The allowed range runs from OfflineDate minus OfflinePeriod days up to OfflineDate;
            // a period of 3 allows the offline date and the three days before it.
            _DatePicker.MinimumDate = User.GetActiveProfile().OfflineDate.AddDays(-User.GetActiveProfile().OfflinePeriod);
            _DatePicker.MaximumDate = User.GetActiveProfile().OfflineDate;

            var date = User.GetActiveProfile().OfflineDate;
            _DatePicker.Date = date.Date; ;

            // The transaction type and code are read from a newly constructed CashmemoPage, so
            // they are whatever that page holds when it is built.
            SmartAccount.Pages.CashmemoPage cp = new SmartAccount.Pages.CashmemoPage();
            // Type "Acc" means an account transaction: the amount and note come from the first
            // XTraAccount record whose TrCode matches, and the debit and type controls are hidden.
            if (cp.CMtypeOfTran == "Acc")
            {
                string sendTranSt;
                Translate.GetString("sendTran", out sendTranSt);
                _AccNameS.Text = sendTranSt;

                // Result blocks the constructor until the query task finishes.
                var cashmemo = App.DB.QueryXTraAccountAsync(a => a.TrCode == cp.TrCode).Result.FirstOrDefault();
                Debit.IsVisible = false;
                _Amnt.Text = cashmemo.Credit.ToString();
                _Note.Text = cashmemo.Note;
                LType.IsVisible = false;
            }
            else
            {
                // The factory builds a new MemoryStream over the profile image bytes each time the
                // image source asks for a stream, so a stream that has already been read is never
                // reused.
                Image.Source = ImageSource.FromStream(() =>
                  {
                      return new MemoryStream(user.Image);
                  });

                string sendTranSt;
                // The label wording depends on job type. With Jobtype 1, "Cr" shows "loanning" and
                // any other type shows "borrow". With any other job type the two are swapped, so
                // "Cr" shows "borrow".
                if (user.Jobtype == 1)
                {
                    if (cp.CMtypeOfTran == "Cr")
                    {
                        Translate.GetString("loanning", out sendTranSt);
                    }
                    else
                    {
                        Translate.GetString("borrow", out sendTranSt);
                    }

                }
                else
                {
                    if (cp.CMtypeOfTran == "Cr")
                    {
                        Translate.GetString("borrow", out sendTranSt);
                    }
                    else
                    {
                        Translate.GetString("loanning", out sendTranSt);
                    }

                }
                BtnPkrCUR.Text = sendTranSt;

                // On this path the transaction-type picker and the sender account controls are
                // hidden.
                pickOfTrType.IsVisible = false;
                _AccNameS.IsVisible = false;
                AccNameList.IsVisible = false;
            }
            // The date check runs after the picker's date is set, so it sees the profile's offline
            // date.
            OfflineDateCheck(_DatePicker.Date);

            _DatePicker.Format = DateTimeConverter.dateFormat();

            // The row template below is only set when the "divicetype" setting equals "Phone"; on
            // other devices the list keeps its existing template.
            if (Plugin.Settings.CrossSettings.Current.GetValueOrDefault("divicetype", "") == "Phone")
            {
                _ListView.HasUnevenRows = true;
                _ListView.SeparatorColor = Color.Transparent;
                _ListView.ItemTemplate = new DataTemplate(() =>

                {
                    // Each row is a one-row grid. Column 0 takes the star width and shows the
                    // date; columns 1 and 2 show credit in green and debit in red; the note fills
                    // columns 3 and 4.
                    return new ViewCell
                    {
                        View = new Grid { RowSpacing = 4, ColumnSpacing = 4, Padding = new Thickness(0, 1, 0, 1), HorizontalOptions = LayoutOptions.FillAndExpand, ColumnDefinitions =
                        {
                            new ColumnDefinition {Width = new GridLength (100, GridUnitType.Star) },
                            new ColumnDefinition { Width = GridLength.Auto },
                            new ColumnDefinition { Width = GridLength.Auto },
                               new ColumnDefinition { Width = GridLength.Auto },
                               new ColumnDefinition { Width = GridLength.Auto },
                              new ColumnDefinition { Width =GridLength.Auto },
                              new ColumnDefinition { Width =GridLength.Auto },
                              new ColumnDefinition { Width =GridLength.Auto },
                               new ColumnDefinition { Width =GridLength.Auto },
                              new ColumnDefinition { Width =GridLength.Auto },


                            },
                                                    RowDefinitions =
                        {
                           new RowDefinition { Height = GridLength.Auto },

                        },
                                                    Children =
                        {
                            new Label{FontSize=13.0, LineBreakMode = LineBreakMode.NoWrap,Padding=new Thickness(0,5,0,5),Style=Device.Styles.BodyStyle,VerticalOptions=LayoutOptions.Center} .Bind(Label.TextProperty,"TranDate",stringFormat: "{0:"+App.TimeFormat+"}").Row(0).Column(0),
                            new Label{FontSize=13.0, LineBreakMode = LineBreakMode.NoWrap,Padding=new Thickness(0,5,0,5),Style=Device.Styles.BodyStyle,HorizontalTextAlignment =TextAlignment.Center,HorizontalOptions=LayoutOptions.FillAndExpand,VerticalOptions=LayoutOptions.Center,TextColor=Color.Green, Triggers =
                        {
                            new MultiTrigger (typeof(Label))
                            {
                                // The trigger sets IsVisible to false, through the Label
                                // visibility converter, when its Credit conditions are met.
                                Conditions =
                                {
                                    new BindingCondition { Binding = new Binding ("Credit"),Value="0"}
                                     ,new BindingCondition { Binding = new Binding ("Credit"),Value=".00"}
                                },
                                Setters =
                                {
                                    new Setter {
                                                    // The visibility converter turns the invariant
                                                    // string "False" into the boolean the setter needs.
                                                    Property=Label.IsVisibleProperty,
                                                    Value = new Label.VisibilityConverter().ConvertFromInvariantString ("False") }
                                }
                            }
                        } } .Bind(Label.TextProperty,"Credit",stringFormat: "{0:"+App.AmtFormat+"}").Row(0).Column(1),
                            new Label{FontSize=13.0, Padding=new Thickness(0,5,0,5),LineBreakMode = LineBreakMode.NoWrap,HorizontalTextAlignment =TextAlignment.Center,HorizontalOptions=LayoutOptions.FillAndExpand,VerticalOptions=LayoutOptions.Center,TextColor=Color.Red, Triggers =
                        {
                            new MultiTrigger (typeof(Label))
                            {
                                // Same hiding rule as the credit label, but tied to the Debit
                                // value.
                                Conditions =
                                {
                                    new BindingCondition { Binding = new Binding ("Debit"),Value="0"}
                                     ,new BindingCondition { Binding = new Binding ("Debit"),Value=".00"}
                                },
                                Setters =
                                {
                                    new Setter {
                                                    Property=Label.IsVisibleProperty,
                                                    Value = new Label.VisibilityConverter().ConvertFromInvariantString ("False") }
                                }
                            }
                        } }.Bind(Label.TextProperty,"Debit",stringFormat: "{0:"+App.AmtFormat+"}") .Row(0).Column(2),
                            new Label {FontSize=13.0, LineBreakMode = LineBreakMode.NoWrap,Padding=new Thickness(0,5,0,5), TextColor=Color.Black, Style=Device.Styles.SubtitleStyle,VerticalOptions=LayoutOptions.Center, HorizontalTextAlignment =TextAlignment.Center,HorizontalOptions=LayoutOptions.FillAndExpand }.Bind(Label.TextProperty,"Note").Row(0).Column(3).ColumnSpan(2),
                        }
                    }
                    };
                });
            }

        }

   
        /// <summary>
        /// Constructor for a chosen account. Type "O" fills the sending side and updates the
        /// recent-name lists; any other type only fills the receiving account name. Tor becomes the
        /// amount text.
        /// </summary>
        public AddTranPage(int accCode, string accName, decimal Tor, string type, decimal balance)
        {

            SmartAccount.Pages.HomePage hp = new SmartAccount.Pages.HomePage();
            InitializeComponent();
            _DatePicker.MinimumDate = User.GetActiveProfile().OfflineDate.AddDays(-User.GetActiveProfile().OfflinePeriod);
            _DatePicker.MaximumDate = User.GetActiveProfile().OfflineDate;

            var date = User.GetActiveProfile().OfflineDate;
            _DatePicker.Date = date.Date;
            // Data and the account list are loaded before the date check and the account fields
            // are filled.
            loaddata();
            loadAccCombo();
            OfflineDateCheck(_DatePicker.Date);
            DateTime DtG = _DatePicker.Date;
            int MaxTranCodeInTable;
            // The code is read from the LastTransCode setting only when LastExpTransCode is
            // neither "0" nor empty; otherwise it is the highest TranCode in the database.
            // OnAppearing writes "0" to these keys, so the settings path applies only when other
            // code set them before this constructor ran.
            if (Plugin.Settings.CrossSettings.Current.GetValueOrDefault("LastExpTransCode", "") != "0")
            {
                if (Plugin.Settings.CrossSettings.Current.GetValueOrDefault("LastExpTransCode", "") != "")
                {
                    MaxTranCodeInTable = Convert.ToInt32(Plugin.Settings.CrossSettings.Current.GetValueOrDefault("LastTransCode",""));
                }
                else
                {
                    // With no stored transaction the highest code is 0.
                    MaxTranCodeInTable = App.DB.GetxTranAccount().Select(v => v.TranCode).DefaultIfEmpty().Max();
                }
            }
            else
            {
                // A stored "0" takes the same database path as an empty setting.
                MaxTranCodeInTable = App.DB.GetxTranAccount().Select(v => v.TranCode).DefaultIfEmpty().Max();
            }
            _DatePicker.Format = DateTimeConverter.dateFormat();
            if (type == "O")
            {
                u = "S";

                string sendTranSt;
                Translate.GetString("sendTran", out sendTranSt);
                _AccNameS.Text = sendTranSt;

                // Account fields show code and name joined by a hyphen, so code 12 named Cash
                // appears as "12-Cash".
                _drop.SelectedText = accCode.ToString()+"-"+ accName;
                AccNameList.Text = accCode.ToString() + "-" + accName;

                // Gets the children of accCode with class "D"; the recent-parent list is only
                // updated when at least one child exists.
                IEnumerable<Acc> ListChildren2 = App.DB.Get_ChildrenAccByTrClass(accCode,"D") as IEnumerable<Acc>;
                if (ListChildren2.Count() > 0)
                {
                    List<Conn> existsAcc = new List<Conn>();
                    // Each child is paired with the leaf flag returned by ExistsList for its code.
                    foreach (var ch in ListChildren2)
                    {
                        var leaf = ExistsList(ch.Code);
                        existsAcc.Add(new Conn { Code = ch.Code, Name=ch.Name, Leaf = leaf });
                    }
                    int count = 0;
                    // Scans RecentTransParentName for an entry equal to accName; only when none
                    // matches is the code-and-name string added.
                    foreach (var name in User.GetActiveProfile().RecentTransParentName)
                    {
                        if (name == accName)
                        {
                            count = 1;
                            break;
                        }
                    }
                    if (count == 0)
                    {
                        string tor= Translate.GetString1(type);
                        string accname= accCode.ToString() + "-" +accName;
                        var user2 = User.GetActiveProfile();
                        user2.RecentTransParentName = RecentTransaction.AddRecentTransactions(accname, user2.RecentTransParentName);
                        // The update task is discarded, so the constructor carries on without
                        // waiting for the profile write to finish.
                        _ = App.DB.UpdateUserAsync(user2);
                    }
                }
                // Runs whether or not the account has children.
                existAccLeafs(accCode);
                int cc = 0;
                // The same rule as for parents: if no entry in RecentTransChildName equals
                // accName, the code-and-name string is added and the profile is saved.
                foreach (var n in User.GetActiveProfile().RecentTransChildName)
                {
                    if (n == accName)
                    {

                        cc = 1;break;
                    }

                }
                if (cc == 0)
                {
                    string accname = accCode.ToString() + "-" + accName;
                    var user2 = User.GetActiveProfile();
                    user2.RecentTransChildName = RecentTransaction.AddRecentTransactions(accname, user2.RecentTransChildName);
                    _ = App.DB.UpdateUserAsync(user2);
                }

            }
            else
            {
                // Any type other than "O" leaves the sending controls as they are and shows the
                // account only as the receiver.
                u = "R";
                _AccNameR.Text = accCode.ToString()+"-"+accName;
            }

            // The dark theme overrides colours set in markup: dark backgrounds with white text,
            // plus other icon images.
            if (App.Theme == "Dark")
            {
                RadContr.SelectedContainerColor = Color.FromHex("#392B25");
                RadContr.SelectedTextColor = Color.FromHex("#AA7C65");
                _AccNameR.TextColor = Color.White;
                _AccNameR.BackgroundColor = Color.FromHex("#18120f");
                Debit.BackgroundColor = Color.FromHex("#18120f");
                _AccNameS.TextColor = Color.White;
                LType.TextColor = Color.White;
                Debit.TextColor = Color.White;
                AccNameList.TextColor = Color.White;
                AccNameList.BackgroundColor = Color.FromHex("#18120f");
                BtnPkrCUR.TextColor = Color.White;
                BtnPkrCUR.BackgroundColor = Color.FromHex("#18120f");
                GetTRtype.TextColor = Color.White;
                GetTRtype.BackgroundColor = Color.FromHex("#18120f");
                pickOfCUR.TitleColor = Color.White;
                pickOfCUR.BackgroundColor = Color.FromHex("#18120f");
                pickOfCUR.TextColor = Color.White;
                // Pickers show each item's Name property.
                pickOfCUR.ItemDisplayBinding = new Binding("Name");
                pickOfTrType.TitleColor = Color.White;
                pickOfTrType.BackgroundColor = Color.FromHex("#18120f");
                pickOfTrType.TextColor = Color.White;
                pickOfTrType.ItemDisplayBinding = new Binding("Name");
                Image.Source = "izoh.png";
                camera.Source = "images1.png";
                Reminder.Source = "alert8.png";
                btn1.ButtonColor = Color.FromHex("#392B25");
                btn1.TextColor = Color.White;
                btn2.ButtonColor = Color.FromHex("#392B25");
                btn2.TextColor = Color.White;

            }
            // Amount and note are written straight to the controls, so they do not depend on which
            // object is bound.
            BindingContext = this;
            _Amnt.Text = Tor.ToString();
            // The note starts from the "AddNote" setting, or empty when the setting is missing.
            _Note.Text = Plugin.Settings.CrossSettings.Current.GetValueOrDefault("AddNote","");

            // The binding context is replaced again here, so the active profile, not the page, is
            // bound once construction ends.
            BindingContext = User.GetActiveProfile();

            chknocash.IsVisible = false;
            // The profile image replaces any icon chosen for the dark theme above.
            Image.Source = ImageSource.FromStream(() =>
            {
                return new MemoryStream(user.Image);
            });
        }
        /// <summary>
        /// When the profile's PickerSel is "M", the date jumps to the current time and a translated
        /// notice is shown; otherwise focus moves to the date picker so the user can choose.
        /// </summary>
        private void picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (User.GetActiveProfile().PickerSel == "M")
            {
                string todaySt, thisDateSt;
                Translate.GetString("todaySt", out todaySt);
                Translate.GetString("thisDateSt", out thisDateSt);
                _DatePicker.Date = DateTime.Now;
                // The alert is not awaited, so the handler returns while the notice is still on
                // screen.
                DisplayAlert(todaySt, thisDateSt, "Ok");
            }
            else
            {

                _DatePicker.Focus();

            }


        }

        /// <summary>
        /// Runs each time the page appears, after the constructor, so the three code settings read
        /// there keep earlier values on first display and are "0" afterwards.
        /// </summary>
        protected override void OnAppearing()
        {
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("LastExpTransCode", "0");
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("LastUsedDebitCode","0");
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("LastTransCode", "0");
            loaddata();
            IsBusy = false;
        }

        /// <summary>
        /// All saving is done by SaveTran.
        /// </summary>
        private void btnsendtran_Clicked(object sender, EventArgs e)
        {
            SaveTran();
        }

        /// <summary>
        /// After the date check, the page becomes the binding context again, and the range is
        /// rebuilt from the profile so it follows the current OfflineDate and OfflinePeriod.
        /// </summary>
        private void _DatePicker_DateSelected(object sender, DateSelectedEventArgs e)
        {
            OfflineDateCheck(_DatePicker.Date);
            BindingContext = this;
            _DatePicker.MinimumDate = User.GetActiveProfile().OfflineDate.AddDays(-User.GetActiveProfile().OfflinePeriod);
            _DatePicker.MaximumDate = User.GetActiveProfile().OfflineDate;
        }
        /// <summary>
        /// Formatting is applied again when the picker loses focus, so the shown date keeps the
        /// app's date format.
        /// </summary>
        private void _DatePicker_Unfocused(object sender, FocusEventArgs e)
        {
            (sender as DatePicker).Format = DateTimeConverter.dateFormat();
        }

        private void FrRecentition_Tapped(object sender, EventArgs e)
        {

        }

       
    }

}
