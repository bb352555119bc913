/*
 * Filters a cached list of account balances by currency, user group, search text and region. It
 * binds the result, sorted by balance, to the list view and shows its total with a Debit or Credit
 * label. OnAppearing loads the data once, and each filter handler rebuilds the shared lst from the
 * full _AccList and then refreshes the _RepClass snapshot. The PDF export and the SMS and WhatsApp
 * senders read that shared lst and _RepClass, so they always report the rows currently on screen.
 * The _bool flag decides whether the search bar opens the Search popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartAccount.Models;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using SmartAccount.Call;
using Region = SmartAccount.Models.Region;

namespace SmartAccount
{
    public partial class TotalReport : ContentPage
    {
        /// <summary>
        /// Runs when a currency is picked. It stores the currency's Id in CurrId, which every later
        /// filter reads, and rebuilds lst from the full _AccList rather than narrowing the current
        /// lst, so no rows from the previous currency remain.
        /// </summary>
        void pickOfCUR_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                Picker picker = sender as Picker;
                Currency curName = picker.SelectedItem as Currency;
                CurrId = curName.Id;
                CurrType.Text = curName.Desc;
                BtnPkrCUR.Text = curName.CurName;
                lst = null;
                // The branch depends on what is filtering now. Non-empty search text keeps
                // userSelected's accounts. The "All" group label keeps accounts whose UserId is
                // neither 1 nor 2 and whose Owner is 0. Otherwise it uses the group at
                // UsrGrp[userGroup - 1], because userGroup is one-based and 1 means UsrGrp[0].
                if (!string.IsNullOrEmpty(Searchbar.Text))
                {
                    lst = _AccList.Where(a => a.UserId == userSelected.Id && a.CurrencyId == CurrId).ToList();
                    list.ItemsSource = lst.OrderByDescending(a => a.AccBalance);
                }
                else if (currGroup.Text == App._resourceApp.GetString("All"))
                {
                    lst = _AccList.Where(d => d.CurrencyId == CurrId && (d.UserId != 1 && d.UserId != 2 && d.Owner ==0)).ToList();
                    list.ItemsSource = lst.OrderByDescending(a => a.AccBalance);
                }
                else
                {
                    lst = _AccList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId).ToList();
                    list.ItemsSource = lst.OrderByDescending(a => a.AccBalance);
                }
                // Region filtering narrows the earlier result only when a region is picked, it is
                // not the "All" entry, and the group label is not one of the fixed names that
                // IsFundorTr checks. This result is bound without the balance sort.
                if (PickOfRegion.SelectedIndex != -1 && RegionName.Name != App._resourceApp.GetString("All") && !IsFundorTr)
                {
                    lst = lst.Where(d => d.User.RegionId == RegionName.Id).ToList();
                    list.ItemsSource = lst;
                }
                // The sign of the total picks the label. For example, balances 50 and -80 sum to
                // -30, which shows as Debit. A total of exactly 0 counts as Credit.
                decimal i = lst.Sum(item => item.AccBalance);
                Amnt.Text = string.Format(App.AmtFormat, i);

                if (i < 0)
                {
                    DescAmnt.Text = App._resourceApp.GetString("Debit") + " : ";
                }
                else
                {
                    DescAmnt.Text = App._resourceApp.GetString("Credit") + " : ";
                }

                // Snapshot of the current labels and total, read later by Pdf_Clicked,
                // List_ItemTapped and sms_Clicked. It is rebuilt after every filter change so
                // those handlers report what is on screen.
                _RepClass = new RepClass { CurrGroup = currGroup.Text, currency = CurrType.Text, _searchName = Searchbar.Text, _currentBal = Amnt.Text };
            }
            catch (Exception m)
            {
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), m.Message, App._resourceApp.GetString("ok"));
            }
        }
        /// <summary>
        /// Loads data only while State is true and clears it first, so later reappearances keep the
        /// user's filters instead of reloading.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                (Xamarin.Forms.Application.Current.MainPage as Main).IsGestureEnabled = false;
                if (State)
                {
                    State = false;
                    currGroup.Text = UsrGrp[userGroup - 1].Name;
                    var k = await AccList;
                    if (k != null)
                    {
                        // With no accounts the method returns early after the busy indicator is
                        // turned off.
                        if (k.Count == 0) { _isBusy.IsRunning = false; _isBusy.IsVisible = false; return; }
                        // GetLastDate receives the loaded accounts, and its result becomes
                        // _AccList, the source that every filter handler queries.
                        _AccList = await new SARepository<Transaction>(App.Database).GetLastDate(k);
                        _CurrList = await CurrList;
                        // When no default currency is stored yet, the first currency becomes the
                        // default and is saved to settings. This step reads _CurrList[0].
                        if (string.IsNullOrEmpty(Setting.Settings.DefCurrency))
                        {
                            Setting.Settings.DefCurrency = _CurrList[0].CurName;
                            BtnPkrCUR.Text = Setting.Settings.DefCurrency;
                        }
                        if (_AccList != null && _CurrList != null)
                        {
                            // Picks the currency whose CurName equals the stored default, and its
                            // Id seeds CurrId before the first filter runs.
                            Currency curName = _CurrList.Where(a => a.CurName == Setting.Settings.DefCurrency).FirstOrDefault();
                            CurrId = curName.Id;
                            CurrType.Text = curName.Desc;
                            pickOfCUR.ItemsSource = _CurrList;
                            RegionList = await region;
                            if (RegionList != null && RegionList.Count > 0)
                            {
                                // An "All" region with no Id is appended so the picker can turn
                                // region filtering off. The filters recognise it by Name, and it
                                // is added only when at least one region exists.
                                RegionList.Add(new Region() { Name = App._resourceApp.GetString("All") });
                                PickOfRegion.ItemsSource = RegionList;
                            }
                            // The "All" group is appended last, so a one-based userGroup equal to
                            // the new UsrGrp.Count selects it.
                            UsrGrp.Add(new UserGroup() { Name = App._resourceApp.GetString("All") });
                            // Initial view: accounts of the group at userGroup - 1 in the default
                            // currency, highest balance first.
                            lst = _AccList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId).ToList();
                            list.ItemsSource = lst.OrderByDescending(a => a.AccBalance);
                            decimal i = lst.Sum(item => item.AccBalance);
                            Amnt.Text = string.Format(App.AmtFormat, i);

                            if (i < 0)
                            {
                                DescAmnt.Text = $"{App._resourceApp.GetString("Debit")}" + " : ";
                            }
                            else
                            {
                                DescAmnt.Text = $"{App._resourceApp.GetString("Credit")}" + " : ";
                            }

                            _RepClass = new RepClass { CurrGroup = currGroup.Text, currency = CurrType.Text, _searchName = Searchbar.Text, _currentBal = Amnt.Text };
                            // The busy indicator is hidden only after binding. If either list is
                            // null, it stays running.
                            _isBusy.IsRunning = false;
                            _isBusy.IsVisible = false;
                        }
                    }
                }
            }
            catch (Exception r)
            {
                // On any failure, Transaction rows with UserId 0 are deleted before the error is
                // shown.
                await new SARepository<Transaction>(App.Database).DelEntyAsync(a => a.UserId == 0);
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), r.Message, App._resourceApp.GetString("ok"));
                base.OnAppearing();
            }
        }
        private void list_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;// don't highlight row
        }
        /// <summary>
        /// When _bool is true, focusing opens the Search popup, and its SearchSucceeded event goes
        /// to SearchSucceed. When _bool is false, for example right after TextChanged cleared the
        /// text, focusing only sets _bool back to true.
        /// </summary>
        private void Searchbar_Focused(object sender, FocusEventArgs e)
        {
            if (_bool == true)
            {
                Search search = new Search();
                search.SearchSucceeded += SearchSucceed;
                PopupNavigation.Instance.PushAsync(search, true);
            }

            Task.Delay(100);
            // Unfocusing is posted to the main thread, so the search bar gives up focus after the
            // popup is pushed.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (Searchbar.IsFocused)
                    Searchbar.Unfocus();
            });
            _bool = true;
        }

        /// <summary>
        /// Uses the same _bool rule as Searchbar_Focused before dropping focus.
        /// </summary>
        private void Searchbar_SearchButtonPressed(object sender, EventArgs e)
        {
            if (_bool == true)
            {
                Search search = new Search();
                search.SearchSucceeded += SearchSucceed;
                PopupNavigation.Instance.PushAsync(search, true);
            }
            _bool = true;
            Searchbar.Unfocus();
        }
        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                lst = null;
                // Clearing the text sets _bool false so the next focus won't open the popup. It
                // restores the group filter only when userGroup is positive. With userGroup 0, lst
                // stays null and the first use of it below throws into the empty catch, so the
                // previous display stays.
                if (string.IsNullOrEmpty(e.NewTextValue))
                {
                    {
                        _bool = false;
                        if (userGroup > 0)
                        {
                            lst = _AccList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId).ToList();
                            list.ItemsSource = lst.OrderByDescending(a => a.AccBalance);
                            currGroup.Text = UsrGrp[userGroup - 1].Name;
                        }
                    }
                }
                else
                {
                    // Non-empty text must equal an owner's Name exactly, and matching is limited
                    // to the current currency.
                    lst = _AccList.Where(a => a.User.Name == e.NewTextValue && a.CurrencyId == CurrId).ToList();
                    list.ItemsSource = lst.OrderByDescending(a => a.AccBalance);
                    // For the eight fixed account names, the text itself becomes the group label,
                    // which also makes IsFundorTr true and skips region filtering. For any other
                    // name, the label becomes userSelected's group, and userGroup is set to that
                    // group's one-based position.
                    if (e.NewTextValue == "الصندوق" || e.NewTextValue == "Fund" || e.NewTextValue == "Equity capital" || e.NewTextValue == "رأس المال" || e.NewTextValue == "Purchases" || e.NewTextValue == "المشتريات" || e.NewTextValue == "The Sales" || e.NewTextValue == "المبيعات")
                    {
                        currGroup.Text = e.NewTextValue;
                    }
                    else
                    {
                        UserGroup u = UsrGrp.Where(id => id.Id == userSelected.UserGroupId).FirstOrDefault();
                        currGroup.Text = u.Name;
                        userGroup = UsrGrp.IndexOf(u) + 1;
                    }
                }

                // The fund total is negated and always labelled Debit. For example, a summed
                // balance of -200 is shown as 200.
                if (e.NewTextValue == "الصندوق" || e.NewTextValue == "Fund")
                {
                    decimal i = lst.Sum(item => item.AccBalance) * -1;
                    Amnt.Text = string.Format(App.AmtFormat, i);
                    DescAmnt.Text = $"{App._resourceApp.GetString("Debit")}" + " : ";
                    _RepClass = new RepClass { CurrGroup = currGroup.Text, currency = CurrType.Text, _searchName = Searchbar.Text, _currentBal = Amnt.Text };
                    return;
                }

                // The equity capital total keeps its sign and is always labelled Credit. Both
                // special cases return early, before region filtering.
                if (e.NewTextValue == "Equity capital" || e.NewTextValue == "رأس المال")
                {
                    decimal i = lst.Sum(item => item.AccBalance);
                    Amnt.Text = string.Format(App.AmtFormat, i);
                    DescAmnt.Text = $"{App._resourceApp.GetString("Credit")}" + " : ";
                    _RepClass = new RepClass { CurrGroup = currGroup.Text, currency = CurrType.Text, _searchName = Searchbar.Text, _currentBal = Amnt.Text };
                    return;
                }

                if (PickOfRegion.SelectedIndex != -1 && RegionName.Name != App._resourceApp.GetString("All") && !IsFundorTr)
                {
                    lst = lst.Where(d => d.User.RegionId == RegionName.Id).ToList();
                    list.ItemsSource = lst;
                }

                decimal j = lst.Sum(item => item.AccBalance);
                Amnt.Text = string.Format(App.AmtFormat, j);

                // Same sign rule as the currency picker: a negative sum is Debit, and zero or
                // positive is Credit.
                if (j < 0)
                {
                    DescAmnt.Text = $"{App._resourceApp.GetString("Debit")}" + " : ";
                }
                else
                {
                    DescAmnt.Text = $"{App._resourceApp.GetString("Credit")}" + " : ";
                }

                _RepClass = new RepClass { CurrGroup = currGroup.Text, currency = CurrType.Text, _searchName = Searchbar.Text, _currentBal = Amnt.Text };
            }
            catch { }
        }
        /// <summary>
        /// Asks for SMS or WhatsApp and sends the tapped account's formatted balance, with the
        /// currency description from _RepClass, to the owner's phone. Choosing Exit or dismissing
        /// the sheet matches no case and sends nothing.
        /// </summary>
        private async void List_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                AccountDetails itm = (AccountDetails)e.Item;
                string _column = await DisplayActionSheet(App._resourceApp.GetString("sendSMS"),
                     App._resourceApp.GetString("Exit"), null, "SMS", "WhatsApp");
                switch (_column)
                {
                    case "SMS":
                        {
                            Call.Call.SendSMS(string.Format(App.AmtFormat, itm.AccBalance), itm.User.Phone, $" {_RepClass.currency}");
                            break;
                        }
                    case "WhatsApp":
                        {
                            DependencyService.Get<ISALocHelper>().smsWhatsapp($" {_RepClass.currency}", itm.User.Phone, string.Format(App.AmtFormat, itm.AccBalance));
                            break;
                        }
                }
            }
            catch (Exception l)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), l.Message, App._resourceApp.GetString("ok"));
            }
        }
        /// <summary>
        /// True when the group label equals one of eight fixed account names in Arabic or English.
        /// The filter handlers use it to skip region filtering.
        /// </summary>
        bool IsFundorTr
        {
            get
            {
                if (currGroup.Text == "الصندوق" || currGroup.Text == "Fund" || currGroup.Text == "Equity capital" || currGroup.Text == "رأس المال" || currGroup.Text == "Purchases" || currGroup.Text == "المشتريات" || currGroup.Text == "The Sales" || currGroup.Text == "المبيعات")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        private async void Pdf_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Reset first, so an empty list or a cancelled prompt leaves no file name from an
                // earlier export.
                App.ReportFileName = string.Empty;
                if (lst.Count <= 0)
                {
                    await DisplayAlert(App._resourceApp.GetString("Rprt"), App._resourceApp.GetString("noData"), App._resourceApp.GetString("ok"));
                    return;
                }
                string result = await DisplayPromptAsync(App._resourceApp.GetString("Name"), App._resourceApp.GetString("FileName"), "OK", "Cancel", null, -1, null, "SmartAccRep");
                // A null result means the prompt was cancelled.
                if (result == null)
                    return;
                App.ReportFileName = HelpClass.GetFileName(result, "pdf");
                Company_INFO Com = await new SARepository<Company_INFO>(App.Database).GetAsync(a => a.Id == 1);
                // With a specific region picked, its name is appended to the group label. For
                // example, group "G" and region "R" give "G (R) ". With no region or "All", the
                // label is unchanged.
                _RepClass.CurrGroup = RegionName is null || RegionName.Name == App._resourceApp.GetString("All") ? currGroup.Text : currGroup.Text + " (" + RegionName.Name + ") ";
                // Passed by position: the filtered accounts, the _RepClass snapshot, and the
                // Company_INFO record with Id 1, in that order.
                List<object> TotalAccList = new List<object>() { lst, _RepClass, Com };
                DependencyService.Get<IFontPath>().TotalRep(TotalAccList);
            }
            catch (Exception r)
            {
                await DisplayAlert(App._resourceApp.GetString("error"), r.Message, App._resourceApp.GetString("ok"));
            }
        }
        private void Question_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Errors from pushing the help popup are ignored.
                PopupNavigation.Instance.PushAsync(new HelpPage(8), true);
            }
            catch { }
        }

        /// <summary>
        /// Sends balances in bulk for every account in lst, after a confirmation sheet. j counts
        /// how many accounts were messaged.
        /// </summary>
        private void sms_Clicked(object sender, EventArgs e)
        {
            int j = 0;
            // With no rows, an alert is shown and nothing is sent. This call is not awaited, so
            // the method returns at once.
            if (lst == null || lst.Count <= 0)
            {
                DisplayAlert("إرسال الأرصدة", " لاتوجدبيانات لإرسالها", "موافق");
                return;
            }
            // The action sheet is awaited inside a main-thread callback, so sms_Clicked returns
            // before the user chooses.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    string _column = await DisplayActionSheet("سيتم إرسال رسالة نصية بالرصيد الحالي لكل عميل  في القائمة : " + _RepClass.CurrGroup,
                         "إغلاق", null, new string[] { "ارسال الأرصدة المدينة", "ارسال الأرصدة الدائتة", "الكل" });
                    // The first option sends only negative balances, the second only positive
                    // ones, and the third any non-zero balance. Zero balances are never sent, and
                    // each account gets one smsWhatsapp call with its formatted balance and the
                    // currency description.
                    switch (_column)
                    {
                        case "ارسال الأرصدة المدينة":
                            {
                                foreach (AccountDetails itm in lst)
                                {
                                    if (itm.AccBalance < 0)
                                    {
                                        DependencyService.Get<ISALocHelper>().smsWhatsapp($" {_RepClass.currency}", itm.User.Phone, string.Format(App.AmtFormat, itm.AccBalance));
                                        j++;
                                    }
                                }
                                break;
                            }
                        case "ارسال الأرصدة الدائتة":
                            {
                                foreach (AccountDetails itm in lst)
                                {
                                    if (itm.AccBalance > 0)
                                    {
                                        DependencyService.Get<ISALocHelper>().smsWhatsapp($" {_RepClass.currency}", itm.User.Phone, string.Format(App.AmtFormat, itm.AccBalance));
                                        j++;
                                    }
                                }
                                break;
                            }
                        case "الكل":
                            {
                                foreach (AccountDetails itm in lst)
                                {
                                    if (itm.AccBalance != 0)
                                    {
                                        DependencyService.Get<ISALocHelper>().smsWhatsapp($" {_RepClass.currency}", itm.User.Phone, string.Format(App.AmtFormat, itm.AccBalance));
                                        j++;
                                    }
                                }
                                break;
                            }
                    }
                }
                catch (Exception e1)
                {
                    await DisplayAlert("خطأ", e1.Message, "موافق");
                }
            });
        }
    }
}
