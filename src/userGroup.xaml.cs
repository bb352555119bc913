/*
 * Adds or renames either a user group or a region in a popup, with the choice fixed by the
 * constructor flag. On appearing it loads every stored record of that kind into the list. Picking
 * a row copies its name into the entry and switches the page into edit mode through the state
 * flag. Save either inserts the binding-context object after a case-insensitive duplicate check or
 * renames the picked record, then closes the popup. The shared Settings.Check value is set to "OK"
 * while the page is shown and to "NO" when it closes or a new record is saved.
 */
#pragma warning disable 1591

using System;

namespace SmartAccount {
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class userGroup : global::Rg.Plugins.Popup.Pages.PopupPage {
        
        /// <summary>
        /// False makes Save insert a new record; true makes it rename the row last picked from the
        /// list. Only a list selection sets it to true.
        /// </summary>
        bool state;
        
        /// <summary>
        /// Last user group picked from the list. Save reads it only when state is true and
        /// IsItRegion is false.
        /// </summary>
        SmartAccount.Models.UserGroup Type;
        
        /// <summary>
        /// Region counterpart of Type, used when IsItRegion is true.
        /// </summary>
        SmartAccount.Models.Region RType;
        
        /// <summary>
        /// Set once in the constructor, so every handler takes the same branch for the page's
        /// lifetime.
        /// </summary>
        public bool IsItRegion {
            get;
        }
        
        /// <summary>
        /// The binding context gets a fresh empty model of the kind the flag selects. Save casts it
        /// back by the same flag, so the two always agree.
        /// </summary>
        public userGroup(bool isitRegion = false) {
            this.InitializeComponent();
            double FontHeight = SmartAccount.Sender.Sender.GetScaledFontSize();
            this.title.FontSize = FontHeight;
            this.btn1.FontSize = FontHeight;
            this.btn2.FontSize = FontHeight;
            this.list.HeightRequest = 80;
            state = false;
            SmartAccount.Setting.Settings.Check = "OK";
            IsItRegion = isitRegion;
            if (IsItRegion) {
                this.name.Placeholder = App._resourceApp.GetString("Region");
                this.BindingContext = new SmartAccount.Models.Region();
            }
            else {
                this.name.Placeholder = App._resourceApp.GetString("clsName");
                this.BindingContext = new SmartAccount.Models.UserGroup();
            }
        }
        
        /// <summary>
        /// The list is reloaded on each appearance, so records saved since the last showing appear.
        /// Each call builds a new repository over the shared App.Database.
        /// </summary>
        protected async override void OnAppearing() {
            base.OnAppearing();
            SmartAccount.Setting.Settings.Check = "OK";
            try {
                if (IsItRegion) {
                    this.list.ItemsSource = await new SARepository<SmartAccount.Models.Region>(App.Database).GetAllWithChildAsync();
                }
                else {
                    this.list.ItemsSource = await new SARepository<SmartAccount.Models.UserGroup>(App.Database).GetAllWithChildAsync();
                }
            }
            catch (Exception ex) {
            }
        }
        
        /// <summary>
        /// A null selection is ignored and leaves the current mode unchanged.
        /// </summary>
        private void list_ItemSelected(object sender, global::Xamarin.Forms.SelectedItemChangedEventArgs e) {
            if ((e.SelectedItem != null)) {
                try {
                    if (IsItRegion) {
                        RType = (e.SelectedItem as SmartAccount.Models.Region);
                        this.name.Text = RType.Name;
                    }
                    else {
                        Type = (e.SelectedItem as SmartAccount.Models.UserGroup);
                        this.name.Text = Type.Name;
                    }
                    // Reached only after the name was copied. If the cast yields null, the Name
                    // access throws first, and the page stays in insert mode.
                    state = true;
                }
                catch (Exception ex) {
                }
            }
        }
        
        protected override void OnDisappearing() {
            base.OnDisappearing();
            SmartAccount.Setting.Settings.Check = "NO";
        }
        
        private async void Save_Clicked(object sender, System.EventArgs e) {
            try {
                if (!IsItRegion) {
                    SmartAccount.Models.UserGroup GroupItem = (global::SmartAccount.Models.UserGroup)this.BindingContext;
                    // This reads Name from the binding-context object, not from the selected
                    // record.
                    if ((String.IsNullOrEmpty(GroupItem.Name) || String.IsNullOrWhiteSpace(GroupItem.Name))) {
                        await this.DisplayAlert(App._resourceApp.GetString("Accc"), App._resourceApp.GetString("AddClass"), App._resourceApp.GetString("ok"));
                        return;
                    }
                    if ((state == false)) {
                        // Both sides are upper-cased, so "Sales" and "SALES" both become "SALES"
                        // and count as a duplicate.
                        SmartAccount.Models.UserGroup row = await new SARepository<SmartAccount.Models.UserGroup>(App.Database).GetAsync(c => (c.Name.ToUpper() == GroupItem.Name.ToUpper()));
                        if ((row != null)) {
                            await this.DisplayAlert(App._resourceApp.GetString("Accc"), App._resourceApp.GetString("dubOp"), App._resourceApp.GetString("ok"));
                            return;
                        }
                        SmartAccount.Setting.Settings.Check = "NO";
                        await new SARepository<SmartAccount.Models.UserGroup>(App.Database).SaveWithChildAsync(GroupItem.Id, GroupItem);
                        await this.DisplayAlert(App._resourceApp.GetString("Addcls"), App._resourceApp.GetString("Success"), App._resourceApp.GetString("ok"));
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                    }
                    else {
                        // Edit mode writes the entry text onto the picked record and updates it in
                        // place. No duplicate lookup runs on this path.
                        Type.Name = name.Text;
                        await new SARepository<SmartAccount.Models.UserGroup>(App.Database).UpdateWithChildAsync(Type);
                        await this.DisplayAlert(App._resourceApp.GetString("Addcls"), App._resourceApp.GetString("sucUpdate"), App._resourceApp.GetString("ok"));
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                    }
                    // Returning here keeps the region path below from running for user groups.
                    return;
                }
                // The region path follows the group path. A blank or duplicate name ends the save
                // without an alert and leaves the popup open.
                SmartAccount.Models.Region RegionItem = (global::SmartAccount.Models.Region)this.BindingContext;
                if ((String.IsNullOrEmpty(RegionItem.Name) || String.IsNullOrWhiteSpace(RegionItem.Name))) {
                    return;
                }
                if ((state == false)) {
                    SmartAccount.Models.Region row = await new SARepository<SmartAccount.Models.Region>(App.Database).GetAsync(c => (c.Name.ToUpper() == RegionItem.Name.ToUpper()));
                    if ((row != null)) {
                    }
                    else {
                        SmartAccount.Setting.Settings.Check = "NO";
                        await new SARepository<SmartAccount.Models.Region>(App.Database).SaveWithChildAsync(RegionItem.Id, RegionItem);
                        await this.DisplayAlert(App._resourceApp.GetString("Addcls"), App._resourceApp.GetString("Success"), App._resourceApp.GetString("ok"));
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                    }
                }
                else {
                    RType.Name = name.Text;
                    await new SARepository<SmartAccount.Models.Region>(App.Database).UpdateWithChildAsync(RType);
                    await this.DisplayAlert(App._resourceApp.GetString("Addcls"), App._resourceApp.GetString("sucUpdate"), App._resourceApp.GetString("ok"));
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                }
            }
            catch (Exception ex) {
            }
        }
        
        /// <summary>
        /// Clears the entry and returns to insert mode. The earlier pick stays in Type or RType but
        /// is ignored until a new selection sets state to true.
        /// </summary>
        private void New_Clicked(object sender, System.EventArgs e) {
            state = false;
            name.Text = String.Empty;
            name.Focus();
        }
    }
}
#pragma warning restore 1591
