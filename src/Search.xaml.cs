/*
 * A popup page that starts loading User records through SARepository.GetAllAsync, shows them in a
 * list, filters them by name as the user types and reports the one picked. The constructor starts
 * the load without awaiting it, and OnAppearing awaits it and fills the list. Picking an item
 * stores it in UserSelected, raises SearchSucceeded and closes the popup. Setting.Settings.Check
 * is "OK" while the page is shown and "NO" after it closes or an item is picked.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using SmartAccount.Models;

namespace SmartAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Search : PopupPage
    {
        /// <summary>
        /// Started in the constructor and awaited in OnAppearing, which copies the result into
        /// _UserList.
        /// </summary>
        Task<List<User>> UserList;
        List<User> _UserList;
        public User UserSelected;
        public event EventHandler SearchSucceeded;
        void OnSearchDone()
        {
            if (SearchSucceeded != null)
                SearchSucceeded(this, EventArgs.Empty);
        }

        public Search()
        {
            InitializeComponent();

            var FontSize = Sender.Sender.GetScaledFontSize();

            lbl1.FontSize = FontSize;
            search.FontSize = FontSize;

            list.HeightRequest = 120;

            UserList = new SARepository<User>(App.Database).GetAllAsync();
        }
        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Until the awaited load in OnAppearing finishes, _UserList is null and the list is
            // left as it is.
            if (_UserList == null)
                return;
            if (string.IsNullOrEmpty(e.NewTextValue))
                list.ItemsSource = _UserList;
            else list.ItemsSource = _UserList.Where(a => a.Name.ToLower().Contains(e.NewTextValue.ToLower()));

        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
      
            try
            {
                search.Focus();
                Setting.Settings.Check = "OK";
                // If the load throws, the empty catch swallows it, so _UserList stays null and
                // typing changes nothing.
                _UserList = await UserList;
                if (_UserList != null)
                    list.ItemsSource = _UserList;
            }
            catch { }


        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Setting.Settings.Check = "NO";
        }

        private void list_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                try
                {
                    // Set before the event is raised so that handlers can read it.
                    UserSelected = (User)e.SelectedItem;
                    OnSearchDone();
                }
                catch { }
                // Runs after the catch, so the popup closes even if a SearchSucceeded handler
                // throws.
                Setting.Settings.Check = "NO"; Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            }
        }
    }
}
