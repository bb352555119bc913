/*
 * A popup form that creates a new user with one account and files the user under a group and,
 * optionally, a region. The constructor starts loading groups and regions, and OnAppearing awaits
 * those loads to fill the two pickers. Choosing a group sets _CurrGroup and saves its index in
 * Settings.DefACC. Save_Clicked checks the name and phone and asks before reusing a phone number
 * already on record. It then writes the user and a new account, links the account to currency 1,
 * the region and the group, and closes the popup.
 */
using Rg.Plugins.Popup.Services;
using SmartAccount.Call;
using SmartAccount.Models;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Region = SmartAccount.Models.Region;


namespace SmartAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddAccount
    {
        #region Var
        /// <summary>
        /// Opening date as a "yyyy-MM-dd" string. It starts as today, changes when the date picker
        /// fires, and is stored as AccOpenDate.
        /// </summary>
        string _date;
        /// <summary>
        /// A name to prefill. Any non-blank value locks the name field and suppresses the success
        /// alert on a normal save. The default " " is whitespace, so it counts as blank.
        /// </summary>
        string fromAddTran;

        System.Collections.Generic.List<UserGroup> _GroupList;
        /// <summary>
        /// Set only by pickOfGrp_SelectedIndexChanged; Save_Clicked adds the new user to this
        /// group's Users.
        /// </summary>
        UserGroup _CurrGroup;
        Region CurrentRegion;
        /// <summary>
        /// Query tasks are started in the constructor and awaited in OnAppearing, so loading runs
        /// while the page is being shown.
        /// </summary>
        System.Threading.Tasks.Task<System.Collections.Generic.List<UserGroup>> _grouplist;
        System.Threading.Tasks.Task<System.Collections.Generic.List<Region>> regionList;
        System.Collections.Generic.List<Region> RegionList;
        #endregion
        public AddAccount(string fromAddTran = " ")
        {
            InitializeComponent();
            this.fromAddTran = fromAddTran;
            // The queries are not awaited here; each later await of the same task returns the same
            // list, so reappearing does not reload the data.
            _grouplist = new SARepository<UserGroup>(App.Database).GetAllWithChildAsync();
            regionList = new SARepository<Region>(App.Database).GetAllWithChildAsync();
            // Check stays "OK" while this form is open. It goes back to "NO" in OnDisappearing and
            // just before a save.
            Setting.Settings.Check = "OK";
            BindingContext = new User();
            // An empty phone text lets the contact picker or the user fill it in from scratch.
            _Phone.Text = "";
            _date =DateTime.Now.ToString("yyyy-MM-dd");
            // The contact icon has no click event of its own, so a tap recognizer routes taps to
            // GetContact_Clicked.
            TapGestureRecognizer tap = new TapGestureRecognizer();
            GetContact.GestureRecognizers.Add(tap);
            tap.Tapped += GetContact_Clicked;
        }
        void Font()
        {
            // One scaled size is applied to every label, entry and button in the form so they
            // match.
            double fontSize = Sender.Sender.GetScaledFontSize();
            lbl1.FontSize = fontSize;
            _Name.FontSize = _Phone.FontSize = _DatePicker.FontSize = btn.FontSize = _Edit.FontSize = GetGrp.FontSize= fontSize;
        }
        void GetContact_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                // On iOS the chosen number is awaited directly and written on the main thread.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    Device.BeginInvokeOnMainThread(async () => { _Phone.Text = await DependencyService.Get<GetPath>().ChooseContact(); });
                }
                else
                {
                    // On other platforms this call only starts the picker, and the number arrives
                    // later as a "num_select" message.
                    DependencyService.Get<GetPath>().GetContact();
                    // Unsubscribing first keeps repeated taps from stacking several handlers that
                    // would all write the phone field.
                    MessagingCenter.Unsubscribe<AddAccount, string>(this, "num_select");
                    MessagingCenter.Subscribe<AddAccount, string>(this, "num_select", (sender1, arg) =>
                    {
                        _Phone.Text = arg;
                    });
                }
            }
            catch
            {}
        }
        
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Setting.Settings.Check = "NO";
        }
        /// <summary>
        /// Because this is async void, failures are caught below and shown as an alert instead of
        /// propagating.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                Font();
                // When a name is passed in, focus skips to the phone field because the name cannot
                // be edited.
                if (!string.IsNullOrWhiteSpace(fromAddTran))
                {
                    _Name.Text = fromAddTran;
                    _Name.IsReadOnly = true;
                    _Phone.Focus();
                }
                else {
                    _Name.Focus();
                }

                _GroupList = await _grouplist;
                RegionList = await regionList;
                // A null or empty region list is replaced with a single placeholder region named
                // by the "AddRegions" resource, so the picker is never empty.
                if (RegionList != null)
                {
                    if (RegionList.Any())
                    {
                        pickOfRegion.ItemsSource = RegionList;
                    }
                    else
                    {
                        RegionList = new System.Collections.Generic.List<Region> { new Region() { Name = App._resourceApp.GetString("AddRegions") } };
                        pickOfRegion.ItemsSource = RegionList;
                    }
                }
                else {
                    RegionList = new System.Collections.Generic.List<Region> { new Region() { Name = App._resourceApp.GetString("AddRegions") } };
                    pickOfRegion.ItemsSource = RegionList;
                }
                if (_GroupList != null)
                {
                    pickOfGrp.ItemsSource = _GroupList;
                    // DefACC holds the last chosen group index as text; when it is empty, the
                    // first group is selected.
                    if (string.IsNullOrEmpty(Setting.Settings.DefACC))
                    {
                        pickOfGrp.SelectedIndex = 0;
                    }
                    else
                    {
                        // A value that is not a number makes int.Parse throw, and the catch below
                        // shows the message. Setting SelectedIndex raises SelectedIndexChanged,
                        // which sets _CurrGroup.
                        pickOfGrp.SelectedIndex = int.Parse(Setting.Settings.DefACC);
                    }
                    if (pickOfGrp.SelectedIndex != -1)
                        GetGrp.Text = pickOfGrp.Items[pickOfGrp.SelectedIndex];
                }
            }
            catch (Exception er) {
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), er.Message, App._resourceApp.GetString("ok"));
            }
        }
        private void _DatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            _date = e.NewDate.ToString("yyyy-MM-dd");
        }
        private async void Save_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                // The entry fields are bound to this User through BindingContext.
                User personItem = (User)BindingContext;
                // The chosen region is kept aside and cleared from the user, so the user is saved
                // alone. The link is made later through CurrentRegion.Users.
                CurrentRegion = personItem.Region;
                personItem.Region = null;
                // IsNullOrWhiteSpace already covers an empty name, so names made only of spaces
                // are rejected too.
                if (string.IsNullOrEmpty(personItem.Name) || string.IsNullOrWhiteSpace(personItem.Name)) {
                    await DisplayAlert(App._resourceApp.GetString("accName"), App._resourceApp.GetString("noteAcc"), App._resourceApp.GetString("ok"));
                    _Name.Focus();
                }
                else if (string.IsNullOrEmpty(personItem.Phone.ToString()) || personItem.Phone == "0") {
                    await DisplayAlert(App._resourceApp.GetString("phoneNO"), App._resourceApp.GetString("notePhone"), App._resourceApp.GetString("ok"));
                    _Phone.Focus();
                }
                else
                {
                    // Looks for an existing user with the same phone; if one is found, the user
                    // must confirm before a second record with that number is saved.
                    User cpr = await new SARepository<User>(App.Database).GetAsync(c=> c.Phone== personItem.Phone);
                    if (cpr != null)
                    {
                        bool t = await DisplayAlert(App._resourceApp.GetString("accName"), App._resourceApp.GetString("noteAcc1"), App._resourceApp.GetString("ok"), App._resourceApp.GetString("NO"));
                        if (t == true)
                        {
                            // A group is required because _CurrGroup receives the new user at the
                            // end of the save.
                            if(pickOfGrp.SelectedIndex== -1)
                            {
                                await DisplayAlert(App._resourceApp.GetString("Cat"), "Please category the account", App._resourceApp.GetString("ok"));
                                return;
                            }
                            Setting.Settings.Check = "NO";
                            // Save to database
                            Account _Account = new Account()
                            {
                                AccOpenDate = _date,
                                LabelColor = "Black"
                            };

                            // Wait blocks until the user and the account are written, so both
                            // exist before the currency, region and group links are updated.
                            new SARepository<User>(App.Database).SaveWithChildAsync(personItem.Id,personItem).Wait();
                            new SARepository<Account>(App.Database).SaveWithChildAsync(_Account.Id, _Account).Wait();

                            // The new account is appended to the currency with key 1; if there is
                            // none, the account is saved without a currency link.
                            var cur = await new SARepository<Currency>(App.Database).GetWithChildAsync(1);

                            if (cur != null)
                            {
                                cur.Accounts.Add(_Account);
                                await new SARepository<Currency>(App.Database).UpdateWithChildAsync(cur);
                            }

                            // The account is attached to the user, and the user is updated
                            // together with its children.
                            personItem.Accounts = new System.Collections.Generic.List<Account>() { _Account };
                            await new SARepository<User>(App.Database).UpdateWithChildAsync(personItem);

                            if (CurrentRegion != null)
                            {
                                CurrentRegion.Users.Add(personItem);
                                await new SARepository<Region>(App.Database).UpdateWithChildAsync(CurrentRegion);
                            }
                            _CurrGroup.Users.Add(personItem);
                            await new SARepository<UserGroup>(App.Database).UpdateWithChildAsync(_CurrGroup);
                            await DisplayAlert(App._resourceApp.GetString("Save"), App._resourceApp.GetString("Success"), App._resourceApp.GetString("ok"));
                            // After the success alert, the popup is closed with animation.
                            await PopupNavigation.Instance.PopAsync(true);
                        }
                        else
                        {
                            // Declining the duplicate returns focus to the phone field so another
                            // number can be entered, and nothing is saved.
                            _Phone.Focus();
                        }
                    }
                    else
                    {
                        if (pickOfGrp.SelectedIndex == -1)
                        {
                            await DisplayAlert(App._resourceApp.GetString("Cat"), "Please category the account", App._resourceApp.GetString("ok"));
                            return;
                        }
                        Setting.Settings.Check = "NO";
                        // Save to database
                        Account _Account = new Account()
                        {
                            AccOpenDate = _date,
                            LabelColor = "Black"
                        };

                        new SARepository<User>(App.Database).SaveWithChildAsync(personItem.Id,personItem).Wait();
                        new SARepository<Account>(App.Database).SaveWithChildAsync(_Account.Id, _Account).Wait();

                        var cur = await new SARepository<Currency>(App.Database).GetWithChildAsync(1);

                        if (cur!=null)
                        {
                            cur.Accounts.Add(_Account);
                            await new SARepository<Currency>(App.Database).UpdateWithChildAsync(cur);
                        }

                        personItem.Accounts = new System.Collections.Generic.List<Account>() {_Account};
                        if(CurrentRegion!=null)
                        {
                            CurrentRegion.Users.Add(personItem);
                            await new SARepository<Region>(App.Database).UpdateWithChildAsync(CurrentRegion);
                        }
                        await new SARepository<User>(App.Database).UpdateWithChildAsync(personItem);
                        _CurrGroup.Users.Add(personItem);
                        await new SARepository<UserGroup>(App.Database).UpdateWithChildAsync(_CurrGroup);

                        // When opened with a prefilled name, the success alert is skipped and the
                        // popup just closes.
                        if (string.IsNullOrWhiteSpace(fromAddTran)) {
                            await DisplayAlert(App._resourceApp.GetString("Save"), App._resourceApp.GetString("Success"), App._resourceApp.GetString("ok"));
                        }
                        await PopupNavigation.Instance.PopAsync(true);
                    }
                }
               
            }
            catch (Exception er1)
            {
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), er1.Message, App._resourceApp.GetString("ok"));
            }
        }

        private void GetGrp_Clicked(object sender, EventArgs e)
        {
            pickOfGrp.Focus();
        }

        /// <summary>
        /// Keeps the button text, _CurrGroup and the saved DefACC in step. For example, choosing
        /// the third group stores "2", which OnAppearing selects next time.
        /// </summary>
        private void pickOfGrp_SelectedIndexChanged(object sender, EventArgs e)
        {
            GetGrp.Text= pickOfGrp.Items[pickOfGrp.SelectedIndex];
            _CurrGroup= _GroupList[pickOfGrp.SelectedIndex];
            Setting.Settings.DefACC = pickOfGrp.SelectedIndex.ToString();
        }

        private void Region_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Wired to the region picker, so the sender is that picker.
                var picker = sender as Xamarin.Forms.Picker;
                var selectedItem = picker.SelectedItem as Region;
                // A null selection, as when SelectedIndex becomes -1, returns here and ends the
                // chain set off by the reset below.
                if (selectedItem == null) return;
                // A region with Id 0 is taken as "no region".
                var x = selectedItem.Id == 0 ? true : false;
                if (x)
                {
                    ((User)BindingContext).Region = null;
                    // Clearing the user's Region and the picker's selection leaves the user saved
                    // without a region link.
                    pickOfRegion.SelectedIndex = -1;
                }
            }
            catch
            {
            }
        }
    }
}
