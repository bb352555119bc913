/*
 * Popup that lets the user add a new transaction type or rename an existing one. On appearing it
 * loads every stored type into the list. Picking a type switches the page to edit mode and fills
 * the name field, and New switches it back to add mode. Save either inserts the bound TranType
 * after a case-insensitive duplicate check or updates the picked item, then closes the popup. The
 * shared Setting.Settings.Check flag is "OK" while the popup is open and "NO" once it disappears
 * or a new type is saved.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SmartAccount.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddTranType : PopupPage
    {
        /// <summary>
        /// False means add mode, where Save inserts the bound TranType as new. True means edit mode
        /// for the item held in Type.
        /// </summary>
        bool state;
        TranType Type;

        public AddTranType()
        {
            InitializeComponent();
            list.HeightRequest = 80;
            state = false;
            Setting.Settings.Check = "OK";
            // This fresh TranType is the record that Save validates and inserts in add mode.
            BindingContext = new TranType();
        }
        private void Font()
        {
            var fsize = Sender.Sender.GetScaledFontSize();
            title.FontSize = fsize;
            btn1.FontSize = fsize;
            btn2.FontSize = fsize;
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            Font();
            Setting.Settings.Check = "OK";
            try
            {
                // Reloaded each time the popup appears. A load error is shown in an alert instead
                // of being thrown.
                list.ItemsSource = await new SARepository<TranType>(App.Database).GetAllWithChildAsync();
            }
            catch (Exception x)
            {
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), x.Message, App._resourceApp.GetString("ok"));
            }
        }
        private void list_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // SelectedItem becomes null when the selection is cleared, and nothing changes then.
            if (e.SelectedItem == null)
                return;
            try
            {
                Type = e.SelectedItem as TranType;
                name.Text = Type.Tran_Type;
                state = true;
            }
            catch { }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Setting.Settings.Check = "NO";
        }
        private async void Save_Clicked(object sender, EventArgs e)
        {
            try
            {
                TranType TranItem = (TranType)BindingContext;
                // Rejects empty or whitespace-only names in both modes, for example "  ".
                if (string.IsNullOrEmpty(TranItem.Tran_Type) || string.IsNullOrWhiteSpace(TranItem.Tran_Type))
                {
                    await DisplayAlert(App._resourceApp.GetString("Tranc"), App._resourceApp.GetString("AddClass"), App._resourceApp.GetString("ok"));
                    return;
                }
                if (!state)
                {
                    // The comparison upper-cases both sides, so "Rent" is rejected when "RENT"
                    // already exists.
                    var CheckType = await new SARepository<TranType>(App.Database).
                        GetAsync(c => c.Tran_Type.ToUpper() == TranItem.Tran_Type.ToUpper());
                    if (CheckType != null)
                    {
                        await DisplayAlert(App._resourceApp.GetString("trType"), App._resourceApp.GetString("dubOp"), App._resourceApp.GetString("ok"));
                        return;
                    }
                    Setting.Settings.Check = "NO";
                    await new SARepository<TranType>(App.Database).SaveWithChildAsync(TranItem.Id, TranItem);
                    await DisplayAlert(App._resourceApp.GetString("Addcls"), App._resourceApp.GetString("Success"), App._resourceApp.GetString("ok"));
                    await PopupNavigation.Instance.PopAsync();
                    return;
                }
                // In edit mode the picked item takes the current text of the name field, and no
                // duplicate check runs.
                Type.Tran_Type = name.Text;
                await new SARepository<TranType>(App.Database).UpdateWithChildAsync(Type);
                await DisplayAlert(App._resourceApp.GetString("Addcls"), App._resourceApp.GetString("sucUpdate"), App._resourceApp.GetString("ok"));
                await PopupNavigation.Instance.PopAsync();
            }
            catch { }
        }
        private void New_Clicked(object sender, EventArgs e)
        {
            // Returns to add mode. The previously picked Type is kept, but Save ignores it until
            // another item is selected.
            state = false;
            name.Text = string.Empty;
            name.Focus();
        }
    }
}
