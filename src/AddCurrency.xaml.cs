/*
 * A popup page for adding a currency or editing an existing one. The constructor starts loading
 * all stored currencies, and OnAppearing awaits that load and fills the list. Picking a list item
 * switches the form into edit mode. Save_Clicked checks both fields, then either inserts a new
 * currency after a case-insensitive duplicate check or updates the selected one, and closes the
 * popup. Settings.Check is "OK" while the page is shown and "NO" once it disappears or just before
 * an insert.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SmartAccount.Models;
using SmartAccount.Setting;
using SmartAccount.Sender;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddCurrency : PopupPage
    {
        /// <summary>
        /// False means Save inserts a new currency; true means it updates the item held in curr.
        /// list_ItemSelected sets it to true and New_Clicked resets it to false.
        /// </summary>
        bool state;
        Currency curr;
        List<Currency> allcur;
        Task<List<Currency>> _currlist = null;
        public AddCurrency()
        {
            InitializeComponent();
            // The query starts here and is only awaited in OnAppearing, so loading overlaps with
            // building the page.
            _currlist = (new SARepository<Currency>(App.Database)).GetAllWithChildAsync();
            list.HeightRequest = 80;
            state = false;
            Settings.Check = "OK";
            // For an insert, Save_Clicked reads CurName and Desc from this object, not from the
            // entry controls.
            BindingContext = new Currency();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Settings.Check = "NO";
        }
        void Font()
        {
            double scal = Sender.Sender.GetScaledFontSize();
            title.FontSize = scal;
            btn1.FontSize = scal;
            btn2.FontSize = scal;
        }
        protected override void OnAppearing()
        {
            Font();
            base.OnAppearing();
            Device.BeginInvokeOnMainThread(async () =>
            {
                Settings.Check = "OK";
                try
                {
                    if (_currlist != null)
                    {
                        // If this await throws, the empty catch hides it, leaving the list
                        // unfilled and allcur null.
                        allcur = await _currlist;
                        list.ItemsSource = allcur;
                    }
                }
                catch { }

            });
        }
        private void list_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                try
                {
                    curr = e.SelectedItem as Currency;
                    name.Text = curr.CurName;
                    desc.Text = curr.Desc;
                    state = true;
                }
                catch { }
            }
        }
        async void Save_Clicked(object sender, EventArgs e)
        {
            try
            {
                Currency CurrItem = (Currency)BindingContext;
                // IsNullOrWhiteSpace also covers the empty case, so a value such as "  " is
                // rejected with the currency-code message.
                if (string.IsNullOrEmpty(CurrItem.CurName) || string.IsNullOrWhiteSpace(CurrItem.CurName))
                {
                    await DisplayAlert(App._resourceApp.GetString("lblcur"), App._resourceApp.GetString("_curCode"), App._resourceApp.GetString("ok"));
                    return;
                }
                if (string.IsNullOrEmpty(CurrItem.Desc) || string.IsNullOrWhiteSpace(CurrItem.Desc))
                {
                    await DisplayAlert(App._resourceApp.GetString("lblcur"), App._resourceApp.GetString("_curName"), App._resourceApp.GetString("ok"));
                    return;
                }
                if (!state)
                {
                    // Both sides are uppercased, so typing "usd" matches a stored "USD" and is
                    // reported as a duplicate.
                    Currency ch = await new SARepository<Currency>(App.Database).GetAsync(c => c.CurName.ToUpper() == CurrItem.CurName.ToUpper());
                    if (ch != null)
                    {
                        await DisplayAlert(App._resourceApp.GetString("lblcur"), App._resourceApp.GetString("dubOp"), App._resourceApp.GetString("ok"));
                        return;
                    }
                    Settings.Check = "NO";
                    await (new SARepository<Currency>(App.Database)).SaveWithChildAsync(CurrItem.Id, CurrItem);
                    await DisplayAlert(App._resourceApp.GetString("Addcls"), App._resourceApp.GetString("Success"), App._resourceApp.GetString("ok"));
                    // allcur was loaded before this insert, so Count == 1 means exactly one
                    // currency existed before. The firstOpen1 key stops this default assignment
                    // from running again.
                    if (!Preferences.ContainsKey("firstOpen1") && allcur.Count == 1)
                    {
                        Preferences.Set("firstOpen1", "True");
                        Settings.DefCurrency = name.Text;
                    }
                    await PopupNavigation.Instance.PopAsync();
                    return;
                }
                // In edit mode the edited name becomes the default currency. The selected object
                // is changed in place, with no duplicate check, before being written.
                Settings.DefCurrency = name.Text;
                curr.CurName = name.Text;
                curr.Desc = desc.Text;
                await (new SARepository<Currency>(App.Database)).UpdateWithChildAsync(curr);
                await DisplayAlert(App._resourceApp.GetString("Addcls"), App._resourceApp.GetString("sucUpdate"), App._resourceApp.GetString("ok"));
                await PopupNavigation.Instance.PopAsync();
            }
            catch { }
        }
        void New_Clicked(object sender, EventArgs e)
        {
            // This returns Save to insert mode. curr keeps the old selection, but Save only uses
            // it when state is true.
            state = false;
            name.Text = string.Empty;
            desc.Text = string.Empty;
            name.Focus();
        }
    }
}
