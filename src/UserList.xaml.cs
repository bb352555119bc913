/*
 * Lists the users of one user group, lets the user page through the groups or search by name, and
 * shows the balance of user 1's account in the default currency. OnAppearing loads groups, users
 * and currencies from the database, and RefreshList reruns it when an OnChargeCreated message
 * arrives. userGroup is a one-based position in UsrGrp, shared by the group arrows, the search bar
 * and the list filter, and Max and Min stop the arrows at either end. Tapping a user opens
 * DoTransaction once OperationViewModel.CheckAccount returns a currency. The charge button first
 * makes sure users 2 and 1 each hold an account in the current currency, then opens the ChargeTr
 * popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartAccount.Models;
using Plugin.Settings;
using SmartAccount._Calc;
using static SmartAccount.App;
using SmartAccount.Sender;
using static SmartAccount.Call.GetDirection;
using Plugin.Settings.Abstractions;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using SmartAccount.Setting;

namespace SmartAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserList : ContentPage
    {
        /// <summary>
        /// Today's date as yyyy-MM-dd, taken once when the page is built, and used as the open date
        /// of any account the charge button creates.
        /// </summary>
        private string _date;
        /// <summary>
        /// All users from the last load; every list filter runs over this, so it must be loaded
        /// before the search or arrow handlers run.
        /// </summary>
        private List<User> _UserList;
        /// <summary>
        /// All currencies from the last load, also the picker's item source; looked up by CurName
        /// against Setting.Settings.DefCurrency.
        /// </summary>
        private List<Currency> _AccTapeList;
        /// <summary>
        /// One-based position in UsrGrp, so the shown group is UsrGrp[userGroup - 1]; a zero value
        /// is raised to 1 in OnAppearing.
        /// </summary>
        private int userGroup;
        /// <summary>
        /// Set when a forward tap would pass the last group, and cleared by a back tap; Min works
        /// the same way at the first group.
        /// </summary>
        bool Max;
        bool Min;
        /// <summary>
        /// User 1's accounts as of the last OnAppearing; left unset in basic mode, where the
        /// balance is hidden.
        /// </summary>
        List<Account> TrAccount;
        List<UserGroup> UsrGrp;
        public UserList()
        {
            InitializeComponent();
            _isBusy.IsRunning = true;
            _isBusy.IsVisible = true;
            double scaledSize = Sender.Sender.GetScaledFontSize();
            btnmoney.FontSize = scaledSize;
            lblmoney.FontSize = scaledSize - 2;
            _TrBal.FontSize = scaledSize;
            chooseCurr.FontSize = scaledSize;
            BtnPkrCUR.FontSize = scaledSize;
            currGroup.FontSize = scaledSize;
            _SearchBar.FontSize = scaledSize;
            lblmoney.FlowDirection = Call.GetDirection._GetDirectionD;
            chooseCurr.FlowDirection = Call.GetDirection._GetDirectionD;
            // Basic mode hides the balance and disables the money button, and OnAppearing then
            // skips loading TrAccount.
            if (Setting.Settings.IsBasic)
            {
                lblmoney.IsVisible = false;
                _TrBal.IsVisible = false;
                btnmoney.IsEnabled = false;
            }
            // Each charge broadcast reloads the screen so the cash balance shows the new amount.
            // An earlier account page's subscription is dropped first, so only this page reloads.
            MessagingCenter.Unsubscribe<App>((App)Application.Current, "OnChargeCreated");
            MessagingCenter.Subscribe<App>((App)Application.Current, "OnChargeCreated", (sender) =>
            {
                RefreshList();
            });
            // DefACC holds a zero-based group index, so one is added: a stored "0" gives userGroup
            // 1, the first group.
            if (string.IsNullOrEmpty(Setting.Settings.DefACC))
            {
                userGroup = 1;
            }
            else
            {
                userGroup = int.Parse(Setting.Settings.DefACC) + 1;
            }
            Min = false;
            Max = false;
            var tapGestureRecognizer = new TapGestureRecognizer();
            forward.GestureRecognizers.Add(tapGestureRecognizer);
            tapGestureRecognizer.Tapped += Forward_Clicked;
            var tapGestureRecognizer1 = new TapGestureRecognizer();
            back.GestureRecognizers.Add(tapGestureRecognizer1);
            tapGestureRecognizer1.Tapped += Back_Clicked;
            var tapGestureRecognizer2 = new TapGestureRecognizer();
            MBack.GestureRecognizers.Add(tapGestureRecognizer2);
            tapGestureRecognizer2.Tapped += MBack_Clicked;
            BtnPkrCUR.Text = Setting.Settings.DefCurrency;
            // "NO" lets the charge button act; the hardware back button is swallowed only while
            // Check is "OK".
            Setting.Settings.Check = "NO";
            _date = DateTime.Now.ToString("yyyy-MM-dd");
            list.SeparatorColor = Color.Green;
        }
        protected override bool OnBackButtonPressed()
        {
            if (Setting.Settings.Check == "OK")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Resetting Check to "NO" before reloading keeps the charge button usable after a charge.
        /// </summary>
        void RefreshList()
        {
            Setting.Settings.Check = "NO";
            OnAppearing();
        }
        void SearchBar_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // An empty box restores the current group's list; any text searches users of every
            // group instead.
            if (String.IsNullOrEmpty(e.NewTextValue))
            {
                if (userGroup > 0)
                {
                    // Users with Id 1 or 2 and users with a nonzero Owner are never listed; ids 1
                    // and 2 hold the accounts used by the balance and the charge button.
                    list.ItemsSource = _UserList.Where(c => c.Id != 1 && c.Id != 2 && c.Owner == 0).Where(d => d.UserGroupId == UsrGrp[userGroup - 1].Id);
                    currGroup.Text = UsrGrp[userGroup - 1].Name;
                }
            }
            else
            {
                // Matching is case-insensitive by lowering both sides: a search for "al" lists
                // "Alice" and "Sal".
                list.ItemsSource = _UserList.Where(c => c.Id != 1 && c.Id != 2 && c.Owner == 0).Where(a => a.Name.ToLower().Contains(e.NewTextValue.ToLower()));
                currGroup.Text = e.NewTextValue;
            }
        }
        private async void list_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                try
                {
                    // Clearing the box raises TextChanged, which puts the list back to the current
                    // group.
                    _SearchBar.Text = string.Empty;
                    // isRunning is cleared on failure, when no account page opens, or in
                    // OnAppearing, so taps made before this page shows again are ignored.
                    if (isRunning) { return; }
                    isRunning = true;
                    User usr = e.SelectedItem as User;
                    // The user is fetched again with its children, so CheckAccount sees its
                    // accounts rather than the bare list item.
                    User _CurrUser = await new SARepository<User>(Database).GetWithChildAsync(usr.Id);
                    // Null if no currency has the default name; CheckAccount receives that value
                    // as it is.
                    Currency _Curr = _AccTapeList.Where(a => a.CurName == Setting.Settings.DefCurrency).FirstOrDefault();

                    // Navigation happens only when CheckAccount returns a currency; a null result
                    // leaves the user on this page and releases the flag.
                    Currency _prevcur = await OperationViewModel.CheckAccount(_Curr,_CurrUser,0);

                    if (_prevcur != null)
                        await Navigation.PushAsync(new DoTransaction(_prevcur,_CurrUser.Id));
                    else
                        isRunning = false;
                }

                catch(Exception ex) {
                    await Application.Current.MainPage.DisplayAlert(_resourceApp.GetString("error"), ex.Message, _resourceApp.GetString("ok"));
                    isRunning = false;
                }
                ((ListView)sender).SelectedItem = null;
            }
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                (Application.Current.MainPage as Main).IsGestureEnabled = false;
                _isBusy.IsRunning = true;
                _isBusy.IsVisible = true;
                isRunning = false;
                UsrGrp = await new SARepository<UserGroup>(Database).GetAllAsync();
                // Guards the index below: with userGroup at 0, UsrGrp[-1] would throw.
                if (userGroup == 0)
                {
                    userGroup = 1;
                }
                currGroup.Text = UsrGrp[userGroup - 1].Name;
                // The currency query starts before the user query is awaited, so both run at once
                // and the task is awaited after.
                Task<List<Currency>> _acctapelist = new SARepository<Currency>(Database).GetAllAsync();
                _UserList = await new SARepository<User>(Database).GetAllAsync();
                _AccTapeList = await _acctapelist;
                // If either query returns null the list and balance stay as they were, but the
                // busy spinner is still hidden.
                if (_UserList != null && _AccTapeList != null)
                {
                    if (!Setting.Settings.IsBasic)
                    {
                        // Only accounts of user 1 are loaded; their balance in the default
                        // currency fills _TrBal.
                        List<Account> TrAcc = await new SARepository<Account>(Database).GetALLWhereAsync(a => a.UserId == 1);
                        TrAccount = TrAcc;
                        // Contains(null) is false, so a missing account falls through to "0".
                        if (TrAccount.Contains(TrAccount.Where(a => a.CurrencyId == _AccTapeList.Find(c => c.CurName == Setting.Settings.DefCurrency)?.Id).FirstOrDefault()))
                        {
                            // AmtFormat sets the layout of the shown balance.
                            _TrBal.Text = string.Format(AmtFormat, TrAccount.Where(a => a.CurrencyId == _AccTapeList.Find(c => c.CurName == Setting.Settings.DefCurrency)?.Id).FirstOrDefault().AccBalance);
                        }
                        else
                        {
                            _TrBal.Text = "0";
                        }
                    }
                    pickOfCUR.ItemsSource = _AccTapeList;
                    // With no default currency yet, the first currency loaded becomes the default
                    // and is stored in the settings.
                    if (String.IsNullOrEmpty(Setting.Settings.DefCurrency))
                    {
                        Setting.Settings.DefCurrency = _AccTapeList[0].CurName;
                        BtnPkrCUR.Text = Setting.Settings.DefCurrency;
                    }
                    // Applies the group filter; any search text was already cleared when a user
                    // was picked or an arrow tapped.
                    list.ItemsSource = _UserList.Where(c => c.Id != 1 && c.Id != 2 && c.Owner == 0).Where(d => d.UserGroupId == UsrGrp[userGroup - 1].Id);
                }
                _isBusy.IsRunning = false;
                _isBusy.IsVisible = false;
            }
            catch(Exception ex)
            {
                _isBusy.IsRunning = false;
                _isBusy.IsVisible = false;
                await Application.Current.MainPage.DisplayAlert(_resourceApp.GetString("error"), ex.Message, _resourceApp.GetString("ok"));
            }
        }
        void BtnPkrCUR_Clicked(System.Object sender, System.EventArgs e)
        {
            pickOfCUR.Focus();
        }

        async void chargeAcc_Clicked(object sender, System.EventArgs e)
        {
            // Any other Check value makes the tap do nothing.
            if (Setting.Settings.Check == "NO")
            {

                // Before the currencies load, or with a default that names no currency, the tap
                // does nothing.
                Currency Curr = _AccTapeList?.Where(a => a.CurName == Setting.Settings.DefCurrency).FirstOrDefault();
                if (Curr == null)
                    return;
                Currency _Curr = await new SARepository<Currency>(Database).GetWithChildAsync(Curr.Id);
                try
                {
                    // User 2 must hold an account in this currency; if not, one is created and
                    // linked below.
                    Account myAcc = await new SARepository<Account>(Database).GetAsync(a => a.CurrencyId == _Curr.Id && a.UserId == 2);
                    if (myAcc == null)
                    {
                        User MUser = await new SARepository<User>(Database).GetWithChildAsync(2);
                        // Only the open date and label colour are set; the currency and user links
                        // come from the child updates that follow.
                        Account _Account = new Account
                        {
                            AccOpenDate = _date,
                            LabelColor = "Black"
                        };
                        // The account is inserted first so it exists before it is added to the
                        // currency's and the user's child lists and saved through them.
                        await new SARepository<Account>(Database).InsertWithChildAsync(_Account);
                        _Curr.Accounts.Add(_Account);
                        await new SARepository<Currency>(Database).UpdateWithChildAsync(_Curr);
                        MUser.Accounts.Add(_Account);
                        await new SARepository<User>(Database).UpdateWithChildAsync(MUser);
                    }
                    // Checked against the cached TrAccount, so it reflects user 1's accounts as of
                    // the last OnAppearing rather than a fresh query.
                    Account Tacc = TrAccount.Where(a => a.CurrencyId == _Curr.Id).FirstOrDefault();
                    if (Tacc == null)
                    {
                        User Tuser = await new SARepository<User>(Database).GetWithChildAsync(1);
                        User _Tuser = Tuser;
                        Account _TrAccount = new Account
                        {
                            AccOpenDate = _date,
                            LabelColor = "Black"
                        };
                        new SARepository<Account>(Database).InsertWithChildAsync(_TrAccount).Wait();
                        _Curr.Accounts.Add(_TrAccount);
                        new SARepository<Currency>(Database).UpdateWithChildAsync(_Curr).Wait();
                        _Tuser.Accounts.Add(_TrAccount);
                        new SARepository<User>(Database).UpdateWithChildAsync(_Tuser).Wait();
                    }
                }catch(Exception ex) {
                    await Application.Current.MainPage.DisplayAlert(_resourceApp.GetString("error"), ex.Message, _resourceApp.GetString("ok"));
                }
                // Runs after the try as well, so the popup opens even when setting up the accounts
                // failed and an alert was shown.
                await PopupNavigation.Instance.PushAsync(new ChargeTr(_Curr.Id));
            }
        }
        private void pickOfCUR_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                // When SelectedItem is not a Currency, such as null, reading curr.CurName throws
                // and the empty catch ignores it, leaving the button and balance unchanged.
                var item = sender as Picker;
                Currency curr = item.SelectedItem as Currency;
                BtnPkrCUR.Text = curr.CurName;
                Setting.Settings.DefCurrency = BtnPkrCUR.Text;
                if (!Setting.Settings.IsBasic)
                {
                    // The chosen currency becomes the stored default, and the balance switches to
                    // user 1's account in it, or "0" if there is none.
                    if (TrAccount.Contains(TrAccount.Where(a => a.CurrencyId == curr.Id).FirstOrDefault()))
                    {
                        _TrBal.Text = string.Format(AmtFormat, TrAccount.Where(a => a.CurrencyId == curr.Id).FirstOrDefault().AccBalance);
                    }
                    else
                    {
                        _TrBal.Text = "0";
                    }
                }

            }
            catch {
                //Do nothing
            }
        }
        /// <summary>
        /// Steps one group forward, clearing the search first; with 3 groups and userGroup 3, a tap
        /// makes it 4, which fails the check, so Max is set and userGroup returns to 3.
        /// </summary>
        void Forward_Clicked(object sender, System.EventArgs e)
        {
            if (!Max)
            {
                _SearchBar.Text = string.Empty;
                Min = false;
                userGroup += 1;
                if (userGroup > 0 && userGroup <= UsrGrp.Count)
                {
                    list.ItemsSource = _UserList.Where(c => c.Id != 1 && c.Id != 2 && c.Owner == 0).Where(d => d.UserGroupId == UsrGrp[userGroup - 1].Id);
                    currGroup.Text = UsrGrp[userGroup - 1].Name;
                }
                else
                {
                    Max = true;
                    userGroup -= 1;
                }
            }
        }
        /// <summary>
        /// Pops this page off the navigation stack without awaiting it.
        /// </summary>
        void MBack_Clicked(object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }
        /// <summary>
        /// Steps one group back; at userGroup 1 a tap makes it 0, which fails the check, so Min is
        /// set and userGroup returns to 1.
        /// </summary>
        void Back_Clicked(object sender, System.EventArgs e)
        {
            if (!Min)
            {
                _SearchBar.Text = string.Empty;
                // Moving back clears Max, so the forward arrow works again.
                Max = false;
                userGroup -= 1;
                if (userGroup > 0)
                {
                    list.ItemsSource = _UserList.Where(c => c.Id != 1 && c.Id != 2 && c.Owner == 0).Where(d => d.UserGroupId == UsrGrp[userGroup - 1].Id);
                    currGroup.Text = UsrGrp[userGroup - 1].Name;
                }
                else
                {
                    Min = true;
                    userGroup += 1;
                }
            }
        }
    }
}
