using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SmartAccount.Models;
using SmartAccount.Sender;
using SmartAccount.Setting;
using SQLite;
using SQLiteNetExtensionsAsync.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Region = SmartAccount.Models.Region;

namespace SmartAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditAcc : PopupPage
    {
        User _User;
        string _OldPhone;
        UserGroup _UserGrp;
        UserGroup UType;
        Region Region;
        public event EventHandler EditedSucceeded;
        void OnEditedDone()
        {
            EditedSucceeded?.Invoke(this, EventArgs.Empty);
        }
        public EditAcc()
        {
            InitializeComponent();
            var FontSize = Sender.Sender.GetScaledFontSize();
            lbl1.FontSize = FontSize;
            _AccName.FontSize = FontSize;
            _PhoneNO.FontSize = FontSize;
            lbl2.FontSize = FontSize;
            lbl3.FontSize = FontSize;
            lbl4.FontSize = FontSize;
            lbl5.FontSize = FontSize;
            GetUtype.FontSize = FontSize;
            lbl6.FontSize = FontSize;
            _Note.FontSize = FontSize;
            btn1.FontSize = FontSize;
            btn2.FontSize = FontSize;
            _UserGrp = null;
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Settings.Check = "NO";
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            _UserGrp = null;
            Region = null;
            // The region query starts here and is awaited further down, so it runs while the group
            // list loads.
            Task<List<Region>> region = new SARepository<Region>(App.Database).GetAllAsync();
            // "OK" marks the edit pop-up as open. Every exit path sets it back to "NO".
            Settings.Check = "OK";
            // BindingContext must be a User with its UserGroup loaded before the page appears.
            // Lines below read _User.UserGroup.Name without a check.
            _User = this.BindingContext as User;
            pickOfUType.ItemsSource = await new SARepository<UserGroup>(App.Database).GetAllAsync();
            GetUtype.Text = _User.UserGroup.Name;
            // The phone as it was when the page opened. The duplicate check compares against it,
            // so an account keeping its own number is not reported as a clash.
            _OldPhone = _User.Phone;
            if (_User.Region != null)
                pickOfRegion.Title = _User.Region.Name;

            var res = await region;
            if (res != null && res.Count > 0)
                pickOfRegion.ItemsSource = res;
            // A new ItemsSource clears the bound _User.Region; the user's own region is chosen
            // again so that saving keeps it.
            pickOfRegion.SelectedItem = res?.FirstOrDefault(r => r.Id == _User.RegionId);
            _UserGrp = await new SARepository<UserGroup>(App.Database).GetWithChildAsync(_User.UserGroupId);
           // A null RegionId becomes 0, and 0 means the account has no region, so no old region is
           // loaded.
           int A =_User.RegionId ?? 0;
            if (A > 0)
                Region = await new SARepository<Region>(App.Database).GetWithChildAsync(A);
        }
       
        /// <summary>
        /// pickOfUType is moved far off screen by TranslationY. Focusing it from this visible
        /// button is what opens its list.
        /// </summary>
        private void GetUtype_Clicked(object sender, EventArgs e)
        {
            this.pickOfUType.Focus();
        }

        private void pickOfUType_SelectedIndexChanged(object sender, EventArgs e)
        {
            var U = sender as Picker;
            // UType is the newly chosen group. It is only used when pickOfUType.SelectedIndex is
            // not -1.
            this.UType = U.SelectedItem as UserGroup;
            this.GetUtype.Text = this.UType.Name;
        }
      
        private async void Update_Clicked(object sender, EventArgs e)
        {
            try
            {
                // A name that is empty or whitespace only is rejected.
                if (string.IsNullOrEmpty(_AccName.Text) || string.IsNullOrWhiteSpace(_AccName.Text))
                {
                    OnEditedDone();
                    await DisplayAlert(App._resourceApp.GetString("accUpdate"),
                                               App._resourceApp.GetString("noteAcc"),
                                               App._resourceApp.GetString("ok"));
                    _AccName.Focus();
                    return;
                }

                // An empty phone or a plain "0" counts as missing.
                if (string.IsNullOrEmpty(_PhoneNO.Text) || _PhoneNO.Text == "0")
                {
                    OnEditedDone();
                    await DisplayAlert(App._resourceApp.GetString("accUpdate"),
                                               App._resourceApp.GetString("notePhone"),
                                               App._resourceApp.GetString("ok"));
                    _PhoneNO.Focus();
                    return;
                }

                // Finds any stored account with the entered phone number.
                var user = await new SARepository<User>(App.Database).GetAsync(c => c.Phone == _PhoneNO.Text);

                // Asks for confirmation only when the number was changed and another account
                // already holds it.
                if (user != null && _OldPhone != _PhoneNO.Text)
                {
                    var ask = await DisplayAlert(App._resourceApp
                            .GetString("accUpdate"), App._resourceApp
                            .GetString("noteAcc1"), App._resourceApp.GetString("ok"), App._resourceApp.GetString("NO"));
                    // ask is true when the user chooses "ok", which goes on with saving despite
                    // the shared number.
                    if (ask)
                    {
                        if (pickOfUType.SelectedIndex != -1) 
                        {
                            // The account is taken out of the old group and that group is saved
                            // before the account is added to the new one. This order leaves the
                            // account in only one group's list.
                            _UserGrp.Users.Remove(_User); //delete from oldGroup
                            await new SARepository<UserGroup>(App.Database).UpdateWithChildAsync(_UserGrp);
                            //1) get the new UserGroup with its users
                            UserGroup UG = await new SARepository<UserGroup>(App.Database).GetWithChildAsync(UType.Id);
                            //2)check if the new Usergroup != null as expected because the user exist in the list of group and the user has UserGroupID
                            if (UG != null)
                            {
                                UG.Users.Add(_User); //added to the new group users List
                                await new SARepository<UserGroup>(App.Database).UpdateWithChildAsync(UG);//make usergroup update and its user also
                            }
                        }
                        //when your are in this page its means that the user already not null and you are working on updating
                        if (pickOfRegion.SelectedIndex != -1)
                        {
                            // pickOfRegion.SelectedItem is bound to _User.Region. After a
                            // selection, _User.Region is the new region and Region is still the
                            // old one.
                            if (Region != null) //that is mean you already get region from the user before active no page
                            {
                                //remove the user from region
                                Region.Users.Remove(_User); //remove region from users list
                                await new SARepository<Region>(App.Database).UpdateWithChildAsync(Region);
                            }
                            //add the user to the new region 
                            //1) get new region with list of users by id

                            Region reg = await new SARepository<Region>(App.Database).GetWithChildAsync(_User.Region.Id);
                            if (reg != null)
                            {
                                reg.Users.Add(_User);
                                // The foreign key is copied from the chosen region, and then the
                                // navigation property is cleared before the related rows are
                                // written.
                                _User.RegionId = _User.Region.Id;
                                _User.Region = null;
                                await new SARepository<Region>(App.Database).UpdateWithChildAsync(reg);
                            }


                        }
                        //add the previos user to update 
                        await new SARepository<User>(App.Database).UpdateWithChildAsync(_User);
                        Settings.Check = "NO";
                    }
                    else
                    {
                        OnEditedDone();
                        _PhoneNO.Focus();
                        return;
                    }
                }
                else
                {
                    // The same regrouping as the confirmed branch. Here region changes are not
                    // moved between region user lists.
                    if (pickOfUType.SelectedIndex != -1)
                    {
                        _UserGrp.Users.Remove(_User); //delete from oldGroup
                        await new SARepository<UserGroup>(App.Database).UpdateWithChildAsync(_UserGrp);
                        //1) get the new UserGroup with its users
                        UserGroup us = await new SARepository<UserGroup>(App.Database).GetWithChildAsync(UType.Id);
                        //2)check if the new Usergroup != null as expected because the user exist in the list of group and the user has UserGroupID
                        if (us != null)
                        {
                            us.Users.Add(_User); //added to the new group users List
                            await new SARepository<UserGroup>(App.Database).UpdateWithChildAsync(us);//make usergroup update and its user also
                        }
                    }
                    await new SARepository<User>(App.Database).UpdateWithChildAsync(_User);
                    Settings.Check = "NO";
                }


                // The caller is told about the edit before the pop-up closes.
                OnEditedDone();

                await PopupNavigation.Instance.PopAsync();
            }
            catch
            {
            }

        }
     

        private async void Cancel_Clicked(object sender, EventArgs e)
        {
            // Clears the open flag before closing, as OnDisappearing also does.
            Settings.Check = "NO";
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
