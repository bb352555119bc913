/*
 * Lists the user's reminders under one header per date, and lets the user edit a daily alarm hour
 * and minute kept in Setting.Settings. OnAppearing and _GetReminder load every TReminder from
 * App.Database into getReminder and show the ones dated today or later. The two tab handlers
 * refilter that cached list into upcoming or past reminders without reading the database again.
 * Tapping a row opens a ReminderPage popup whose updateSucceeded event reloads the list. When the
 * page is left, the time is checked, saved and compared with the values captured in the
 * constructor, and the platform ISALocHelper.TReminder is called only when it changed.
 */
using Rg.Plugins.Popup.Services;
using SmartAccount.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAccount
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageEvent : ContentPage
    {
        /// <summary>
        /// Cache of every reminder loaded from the database. The tab handlers only filter it, so
        /// they rely on OnAppearing or _GetReminder having filled it first.
        /// </summary>
        List<TReminder> getReminder;
        /// <summary>
        /// Hour and minute text as shown when the page was built, used later to tell whether the
        /// user changed the alarm time.
        /// </summary>
        private string ch, cm;
        public ManageEvent()
        {

            InitializeComponent();
            var margin = Sender.Sender.GetScaledFontSize();
            btn1.FontSize = margin; btn2.FontSize = margin;
            // Resets the flag so OnBackButtonPressed does not block the back button unless
            // something later sets it to "OK".
            Setting.Settings.Check = "NO";
            _lbhour.Text = Setting.Settings.HOUR;
            _lbmin.Text = Setting.Settings.MIN;
            ch = _lbhour.Text; cm = _lbmin.Text;
            var tapima = new TapGestureRecognizer();
            timeSetting.GestureRecognizers.Add(tapima);
            // Tapping the time area enables both entries so the alarm time can be edited.
            tapima.Tapped += (object s, EventArgs e) =>
            {
                _lbhour.IsEnabled = true; _lbmin.IsEnabled = true;
            };
            list.SeparatorColor = Color.Green;
            btn1.BackgroundColor = Color.Silver;
        }

        /// <summary>
        /// Returning true keeps the page open and returning false lets navigation go on. The page
        /// stays open when Check is "OK" or the time is invalid; otherwise the time is saved.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (Setting.Settings.Check == "OK")
                return true;
            // An empty minute field is taken as "0", so only the hour is required. The entry's
            // behaviour shows a typed "0" as empty, so the "0" is kept aside, not written back.
            string min = String.IsNullOrEmpty(_lbmin.Text) ? "0" : _lbmin.Text;
            if (String.IsNullOrEmpty(_lbhour.Text))
            {
                DisplayAlert("وقت التنبيه", "يرجى إدخال وقت التنبيه", App._resourceApp.GetString("ok"));
                _lbhour.Focus();
                return true;
            }
            // Accepted hours are 1 to 24 and minutes 0 to 60. For example, hour "7" with an empty
            // minute becomes 7 and "0" and passes, while hour "0" or minute "75" is rejected and
            // the page stays open.
            if (int.Parse(_lbhour.Text) > 24 || int.Parse(_lbhour.Text) == 0 || int.Parse(min) > 60)
            {
                DisplayAlert("وقت التنبيه", "يرجى إدخال الوقت بالشكل الصحيح", App._resourceApp.GetString("ok"));
                return true;
            }
            Setting.Settings.HOUR = _lbhour.Text;
            Setting.Settings.MIN = min;
            // Example: the page opened with "7" and "30" and is left with "7" and an empty minute.
            // min is "0", which differs from "30", so TReminder runs.
            if ((!ch.Equals(_lbhour.Text) || !cm.Equals(min)))
            {
                DependencyService.Get<ISALocHelper>().TReminder();
            }
            return false;
        }
        /// <summary>
        /// Repeats the check and save done in OnBackButtonPressed for other ways of leaving the
        /// page. On invalid input it shows an alert and returns early, so the stored time is left
        /// unchanged.
        /// </summary>
        protected override void OnDisappearing()
        {
            string min = String.IsNullOrEmpty(_lbmin.Text) ? "0" : _lbmin.Text;
            if (String.IsNullOrEmpty(_lbhour.Text))
            {
                DisplayAlert(App._resourceApp.GetString("Notify"), "Please enter the alarm time", App._resourceApp.GetString("ok"));
                _lbhour.Focus();
                return;
            }
            if (int.Parse(_lbhour.Text) > 24 || int.Parse(_lbhour.Text) == 0 || int.Parse(min) > 60)
            {
                DisplayAlert(App._resourceApp.GetString("error"), App._resourceApp.GetString("sError"), App._resourceApp.GetString("ok"));
                return;
            }
            Setting.Settings.HOUR = _lbhour.Text;
            Setting.Settings.MIN = min;
            if ((!ch.Equals(_lbhour.Text) || !cm.Equals(min)))
            {
                DependencyService.Get<ISALocHelper>().TReminder();
            }
            base.OnDisappearing();
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            try
            {

                btn2.BackgroundColor = Color.White; btn1.BackgroundColor = Color.Silver;
                getReminder = await new SARepository<TReminder>(App.Database).GetAllAsync();
                // DateTime.Compare against today's midnight keeps reminders from today onward,
                // including any later time today.
                var rev = from TReminder in getReminder
                          where DateTime.Compare(TReminder.Date, DateTime.Today) >= 0
                          select TReminder;
                // Sorting before grouping matters because GroupBy keeps groups in order of first
                // appearance, so the headers come out in date order.
                var rvenGroup = from REvent in rev.OrderBy(REvent => REvent.Date)
                                group REvent by Convert(REvent.Date) into EventGroup
                                select new Grouping<string, TReminder>(EventGroup.Key, EventGroup);

                // A new collection is built and assigned each time rather than edited in place.
                EventGroup = new System.Collections.ObjectModel.ObservableCollection<Grouping<string, TReminder>>(rvenGroup);
                list.ItemsSource = EventGroup;

            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }
        /// <summary>
        /// Gives the group header text. Only a value exactly equal to today's midnight becomes
        /// "Today". A reminder at 14:00 today is not equal, so it gets the formatted date and a
        /// header of its own.
        /// </summary>
        public string Convert(DateTime value)
        {
            if (value.Equals(DateTime.Today))
                return "Today";

            return value.Date.ToString(App.RepTFormat);
        }
        /// <summary>
        /// This runs after the popup reports a successful update and rebuilds the list as
        /// OnAppearing does.
        /// </summary>
        async void _GetReminder(object sender, EventArgs e)
        {
            getReminder = await new SARepository<TReminder>(App.Database).GetAllAsync();
            var rev = from TReminder in getReminder
                      where DateTime.Compare(TReminder.Date, DateTime.Today) >= 0
                      select TReminder;
            var rvenGroup = from REvent in rev.OrderBy(REvent => REvent.Date)
                            group REvent by Convert(REvent.Date) into EventGroup
                            select new Grouping<string, TReminder>(EventGroup.Key, EventGroup);

            EventGroup = new System.Collections.ObjectModel.ObservableCollection<Grouping<string, TReminder>>(rvenGroup);
            list.ItemsSource = EventGroup;
        }
        private async void list_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // App.isRunning stops a second popup from opening while one is still being pushed,
                // as on a double tap.
                if (App.isRunning) return;
                App.isRunning = true;
                TReminder todo = (TReminder)e.Item;
                ReminderPage page = new ReminderPage(todo.Id);
                // Subscribing here lets a save in the popup refresh this list through
                // _GetReminder.
                page.updateSucceeded += _GetReminder;
                await PopupNavigation.Instance.PushAsync(page);
                App.isRunning = false;
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
            (sender as ListView).SelectedItem = null;


        }
        /// <summary>
        /// Shows the reminders dated before today and marks btn1 as the active tab by turning it
        /// white.
        /// </summary>
        async void _oldevent_Clicked(object sender, EventArgs e)
        {
            try
            {
                btn1.BackgroundColor = Color.White; btn2.BackgroundColor = Color.Silver;
                var rev = from TReminder in getReminder
                          where DateTime.Compare(TReminder.Date, DateTime.Today) < 0
                          select TReminder;
                var rvenGroup = from REvent in rev.OrderBy(REvent => REvent.Date)
                                group REvent by Convert(REvent.Date) into EventGroup
                                select new Grouping<string, TReminder>(EventGroup.Key, EventGroup);

                EventGroup = new System.Collections.ObjectModel.ObservableCollection<Grouping<string, TReminder>>(rvenGroup);
                list.ItemsSource = EventGroup;
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }

        /// <summary>
        /// Shows today's and later reminders again and marks btn2 as active. This is the same view
        /// OnAppearing builds.
        /// </summary>
        async void _newevent_Clicked(object sender, EventArgs e)
        {
            try
            {
                btn2.BackgroundColor = Color.White; btn1.BackgroundColor = Color.Silver;
                var rev = from TReminder in getReminder
                          where DateTime.Compare(TReminder.Date, DateTime.Today) >= 0
                          select TReminder;
                var rvenGroup = from REvent in rev.OrderBy(REvent => REvent.Date)
                                group REvent by Convert(REvent.Date) into EventGroup
                                select new Grouping<string, TReminder>(EventGroup.Key, EventGroup);

                EventGroup = new System.Collections.ObjectModel.ObservableCollection<Grouping<string, TReminder>>(rvenGroup);
                list.ItemsSource = EventGroup;
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }
        /// <summary>
        /// A collection of one group's reminders with a Key that the grouped ListView shows as the
        /// header.
        /// </summary>
        public class Grouping<K, T> : System.Collections.ObjectModel.ObservableCollection<T>
        {
            public K Key { get; private set; }

            public Grouping(K key, IEnumerable<T> items)
            {
                Key = key;
                // Adding through the underlying Items list fills the group without raising a
                // change event for each item.
                foreach (var item in items)
                    this.Items.Add(item);
            }
        }
        private ObservableCollection<Grouping<string, TReminder>> EventGroup;
        private void Question_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The push is not awaited, so the handler returns before the popup is shown.
                PopupNavigation.Instance.PushAsync(new HelpPage(7));
            }
            catch
            { }
        }
    }
}
