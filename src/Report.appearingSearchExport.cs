/*
 * Builds a transaction statement for one user group or one selected user in a chosen currency, and
 * exports it as PDF or Excel. On first appearance the page awaits its transaction, currency, type
 * and region lists, fills the pickers and computes balances; SearchBar_TextChanged later repeats
 * the same filtering whenever the search text changes, optionally narrowed by transaction type and
 * region. Both paths leave their results in shared fields (lstDate, initlst, _RepClass), which
 * Pdf_Clicked and Excel_Clicked read, so an export reflects whatever the last computation
 * produced. Searchbar_Focused opens a search popup whose result is handed to SearchSucceed.
 */
using Rg.Plugins.Popup.Services;
using SmartAccount.Call;
using SmartAccount.Models;
using SmartAccount.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Region = SmartAccount.Models.Region;

namespace SmartAccount
{
    public partial class Report : ContentPage
    {       
        /// <summary>
        /// Loads the report data and fills the pickers, then computes the statement for the current
        /// group, unless a user is already selected, in which case it leaves that work to
        /// SearchBar_TextChanged.
        /// </summary>
        protected override async void OnAppearing()
        {
         
            base.OnAppearing();

            try
            {
                ((Main)Application.Current.MainPage).IsGestureEnabled = false;

                // State gates the loading so it runs once; it is cleared straight away so later
                // appearances, such as returning from a popup, neither reload nor append a second
                // "All" entry to the lists.
                if (State)
                {
                    State = false;        

                    // userGroup is a 1-based position in UsrGrp, so a userGroup of 1 reads
                    // UsrGrp[0].
                    currGroup.Text = UsrGrp[userGroup - 1].Name;
                    // The three tasks are awaited here; if any result is null, nothing below runs
                    // and the busy indicator is left running.
                    var _TranList0 = await TranList;
                    _CurrList = await CurrList;
                    _TranType = await TypeList;
                    if (_TranList0 != null && _CurrList != null && _TranType != null)
                    {
                        // With no saved default currency, the first currency in the list becomes
                        // the default and is stored in the settings.
                        if (string.IsNullOrEmpty(Setting.Settings.DefCurrency))
                        {
                            Setting.Settings.DefCurrency = _CurrList[0].CurName;
                            BtnPkrCUR.Text = Setting.Settings.DefCurrency;
                        }

                        // Transactions are sorted by date, oldest first, and every later query and
                        // the list view keep that order.
                        _TranList = _TranList0.OrderBy(a => a.TranDate);
                        // CurrId, taken from the default currency, restricts every balance query
                        // on this page to that currency.
                        var _curr = _CurrList.Where(a => a.CurName == Setting.Settings.DefCurrency).FirstOrDefault();
                        CurrId = _curr.Id;
                        CurrType.Text = _curr.Desc;

                        pickOfCUR.ItemsSource = _CurrList;
                      
                        RegionList = await region;
                        if (RegionList != null && RegionList.Count > 0)
                        {
                            // "All" is appended at the end, so the real entries keep their
                            // positions and 1-based userGroup values still point at the same
                            // groups.
                            RegionList.Add(new Region { Name = App._resourceApp.GetString("All") });
                            PickOfRegion.ItemsSource = RegionList;
                        }

                        UsrGrp.Add(new UserGroup { Name = App._resourceApp.GetString("All") });
                        _TranType.Add(new TranType { Tran_Type = App._resourceApp.GetString("All") });
                        pickOfType.ItemsSource = _TranType;

                        // Setting the search bar text raises TextChanged when the text changes, so
                        // SearchBar_TextChanged computes the statement for the preselected user
                        // and this method returns early.
                        if(userSelected != null )
                        {
                            Searchbar.Text = userSelected.Name;
                            _isBusy.IsRunning = false;
                            _isBusy.IsVisible = false;
                            return;
                        }

                        // _NewTran covers every date and yields the current balance. lstDate keeps
                        // only dates from _FromDate to _ToDate inclusive, and initlst keeps dates
                        // before _FromDate, which give the opening balance.
                        var _NewTran = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId).ToList();

                        lstDate = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId && DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 &&  DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                        initlst = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                       
                        // The balance is credits minus debits: debits of 300 and credits of 100
                        // give -200, which is labelled Debit, while zero is labelled Credit.
                        var CurrentBal = (_NewTran.Sum(item => item.Debit) - _NewTran.Sum(item => item.Credit)) * decimal.MinusOne;
                        Amnt.Text = String.Format(App.AmtFormat, CurrentBal);
                        if (CurrentBal < 0)
                            DescAmnt.Text = App._resourceApp.GetString("Debit") + " : ";
                        else
                            DescAmnt.Text = App._resourceApp.GetString("Credit") + " : ";

                        // The footer fields are cleared first so totals from an earlier
                        // computation don't remain when the period has no rows.
                        FDebit.Text = string.Empty;
                        FTotal.Text = string.Empty;
                        FCredit.Text = string.Empty;

                        if (lstDate.Count > 0)
                        {
                            list.ItemsSource = lstDate;
                            currentBal.IsVisible = true;
                            FooterTotal.IsVisible = true;

                            var Debit = lstDate.Sum(item => item.Debit);
                            var Credit = lstDate.Sum(item => item.Credit);
                            var FinatTotal = (Debit - Credit) * decimal.MinusOne;

                            var InitalvBal = (initlst.Sum(item => item.Debit) - initlst.Sum(item => item.Credit)) * decimal.MinusOne;

                            currentBal.Text = App._resourceApp.GetString("Intbal") + string.Format(App.AmtFormat, InitalvBal);
                            // A zero opening balance keeps whatever text colour was set before.
                            if (InitalvBal > 0)
                                currentBal.TextColor = Color.Green;
                            if (InitalvBal < 0)
                                currentBal.TextColor = Color.Red;

                            FTotal.Text = string.Format(App.AmtFormat, FinatTotal);
                            FDebit.Text = string.Format(App.AmtFormat, Debit);
                            FCredit.Text = string.Format(App.AmtFormat, Credit);
                            
                            // A positive total means credits exceed debits; a total of zero is
                            // labelled Debit.
                            if (FinatTotal > 0) Ttype.Text = App._resourceApp.GetString("Credit"); else Ttype.Text = App._resourceApp.GetString("Debit");
                        }

                        // The export snapshot is built from the label texts just set, so it holds
                        // formatted strings, not numbers.
                        _RepClass = null;
                        _RepClass = new RepClass
                        {
                            CurrGroup = currGroup.Text,
                            TrType = BtnPkrType.Text,
                            currency = CurrType.Text,
                            _fromDate = _FromDate,
                            _toDate = _ToDate,
                            _searchName = Searchbar.Text,
                            _initbal = currentBal.Text,
                            debitTotal = FDebit.Text,
                            creditTotal = FCredit.Text,
                            diffDC = FTotal.Text,
                            _currentBal = Amnt.Text
                        };

                        _isBusy.IsRunning = false;
                        _isBusy.IsVisible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // The busy indicator is stopped here as well, because the normal path that stops
                // it was not reached.
                _isBusy.IsRunning = false;
                _isBusy.IsVisible = false;
                // Before the error is shown, Account and Transaction rows whose UserId is 0 are
                // deleted from the database.
                var _Demo = await new SARepository<Account>(App.Database).DelEntyAsync(a => a.UserId == 0);
                var _Demo2 = await new SARepository<Transaction>(App.Database).DelEntyAsync(a => a.UserId == 0);
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
                OnAppearing();
            }
        }

        /// <summary>
        /// Opens the search popup on focus and drops the focus at once, so the search bar acts as a
        /// button and not as a text field.
        /// </summary>
        private void Searchbar_Focused(object sender, FocusEventArgs e)
        {
            // _bool is false after the text has been cleared, so that focus opens no popup and
            // only sets _bool again; the next focus opens it.
            if(_bool == true)
            {
                Search SePopup = new Search();
                SePopup.SearchSucceeded += SearchSucceed;
                PopupNavigation.Instance.PushAsync(SePopup);
            }

            Task.Delay(100);
            // The unfocus is posted to the main thread so it runs after the focus event has
            // finished.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (Searchbar.IsFocused)
                {
                    Searchbar.Unfocus();
                }
            });

            _bool = true;
        }

        /// <summary>
        /// Recomputes the list, balances and export snapshot whenever the search text changes,
        /// reading the type and region pickers as they stand at that moment.
        /// </summary>
        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (_TranList != null)
                {
                    // The three result lists are reset so each branch builds them fresh from the
                    // full sorted _TranList.
                    List<Transaction> _newTran = null;
                    lstDate = null;
                    initlst = null;

                    // Empty text returns the view to the whole current user group; the group
                    // branch only runs when userGroup is above 0.
                    if (string.IsNullOrEmpty(e.NewTextValue))
                    {
                        _bool = false;
                       
                        if (userGroup > 0)
                        {
                            // With no type picked, or "All" picked, no TranTypeId filter is
                            // applied; otherwise only transactions of TypeId are kept.
                            if (pickOfType.SelectedIndex == -1 || BtnPkrType.Text == App._resourceApp.GetString("All"))
                            {
                                _newTran = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId).ToList();

                                lstDate = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId && DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                                initlst = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                                list.ItemsSource = lstDate;
                            }
                            else
                            {
                                _newTran = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId && d.TranTypeId == TypeId).ToList();

                                lstDate = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId && d.TranTypeId == TypeId && DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                                initlst = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId && d.TranTypeId == TypeId && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                                list.ItemsSource = lstDate;
                            }
                            currGroup.Text = UsrGrp[userGroup - 1].Name;
                        }
                    }
                    else
                    {
                        // Non-empty text selects transactions by userSelected.Id rather than by
                        // group, with the same type rule as the group branch.
                        if (pickOfType.SelectedIndex == -1 || BtnPkrType.Text == App._resourceApp.GetString("All"))
                        {
                            _newTran = _TranList.Where(d => d.UserId == userSelected.Id && d.CurrencyId == CurrId).ToList();

                            lstDate = _TranList.Where(d => d.UserId == userSelected.Id && d.CurrencyId == CurrId && DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                            initlst = _TranList.Where(d => d.UserId == userSelected.Id && d.CurrencyId == CurrId && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                            list.ItemsSource = lstDate;
                        }
                        else
                        {
                            _newTran = _TranList.Where(a => a.UserId == userSelected.Id && a.CurrencyId == CurrId && a.TranTypeId == TypeId).ToList();

                            lstDate = _TranList.Where(d => d.UserId == userSelected.Id && d.CurrencyId == CurrId && d.TranTypeId == TypeId && DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                            initlst = _TranList.Where(d => d.UserId == userSelected.Id && d.CurrencyId == CurrId && d.TranTypeId == TypeId && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                            list.ItemsSource = lstDate;
                        }

                        // For these fixed names, in English or Arabic, the group label shows the
                        // text itself. For any other user, the group is looked up, and userGroup
                        // is set to its position plus one, so a group at index 2 gives userGroup
                        // 3.
                        if(e.NewTextValue == "الصندوق" || e.NewTextValue == "Fund" || e.NewTextValue == "Equity capital" || e.NewTextValue == "رأس المال" || e.NewTextValue == "Purchases" || e.NewTextValue == "المشتريات" || e.NewTextValue == "The Sales" || e.NewTextValue == "المبيعات")
                        {
                            currGroup.Text = e.NewTextValue;
                        }
                        else
                        {
                            var _resUsr = UsrGrp.Where(id => id.Id == userSelected.UserGroupId).FirstOrDefault();
                            currGroup.Text = _resUsr.Name;
                            userGroup = UsrGrp.IndexOf(_resUsr) + 1;
                        }
                    }

                    // The region filter is applied on top of the group or user filter, but only
                    // when a specific region is picked and the label is not one of the fixed names
                    // checked by IsFundorTr.
                    if (PickOfRegion.SelectedIndex != -1 && RegionName.Name != App._resourceApp.GetString("All") && ! IsFundorTr)
                    {
                       _newTran = _newTran.Where(d => d.User.RegionId == RegionName.Id).ToList();
                        lstDate = lstDate.Where(d => d.User.RegionId == RegionName.Id).ToList();
                        initlst = initlst.Where(d => d.User.RegionId == RegionName.Id).ToList();
                        list.ItemsSource = lstDate;
                    }

                    // Same sign rule as on first load: credits minus debits over all dates.
                    var CurrentBal = (_newTran.Sum(item => item.Debit) - _newTran.Sum(item => item.Credit)) * decimal.MinusOne;
                    Amnt.Text = String.Format(App.AmtFormat, CurrentBal);
                    if (CurrentBal < 0)
                        DescAmnt.Text = App._resourceApp.GetString("Debit") + " : ";
                    else
                        DescAmnt.Text = App._resourceApp.GetString("Credit") + " : ";

                    FTotal.Text = string.Empty;
                    FDebit.Text = string.Empty;
                    FCredit.Text = string.Empty;

                    // With no rows in the period, the opening balance and the footer are hidden
                    // instead of showing stale values.
                    if (lstDate.Count > 0)
                    {
                        currentBal.IsVisible = true;
                        FooterTotal.IsVisible = true;

                        var Debit = lstDate.Sum(item => item.Debit);
                        var Credit = lstDate.Sum(item => item.Credit);
                        var FinatTotal = (Debit - Credit) * decimal.MinusOne;

                        var InitalvBal = (initlst.Sum(item => item.Debit) - initlst.Sum(item => item.Credit)) * decimal.MinusOne;
                        currentBal.Text = App._resourceApp.GetString("Intbal") + string.Format(App.AmtFormat, InitalvBal);
                        if (InitalvBal > 0)
                            currentBal.TextColor = Color.Green;
                        if (InitalvBal < 0)
                            currentBal.TextColor = Color.Red;

                        FTotal.Text = string.Format(App.AmtFormat, FinatTotal);
                        FDebit.Text = string.Format(App.AmtFormat, Debit);
                        FCredit.Text = string.Format(App.AmtFormat, Credit);

                        if (FinatTotal > 0) Ttype.Text = App._resourceApp.GetString("Credit"); else Ttype.Text = App._resourceApp.GetString("Debit");
                    }
                    else
                    {
                        currentBal.IsVisible = false;
                        currentBal.Text = string.Empty;
                        FooterTotal.IsVisible = false;
                    }

                    // Replaces the export snapshot so it matches the list that is now shown.
                    _RepClass = null;
                    _RepClass = new RepClass
                    {
                        CurrGroup = currGroup.Text,
                        TrType = BtnPkrType.Text,
                        currency = CurrType.Text,
                        _fromDate = _FromDate,
                        _toDate = _ToDate,
                        _searchName = Searchbar.Text,
                        _initbal = currentBal.Text,
                        debitTotal = FDebit.Text,
                        creditTotal = FCredit.Text,
                        diffDC = FTotal.Text,
                        _currentBal = Amnt.Text
                    };

                }
            }
            catch (Exception r)
            {
                // Errors are shown in an alert and not passed on; the alert is not awaited.
                DisplayAlert(App._resourceApp.GetString("error"), r.Message, App._resourceApp.GetString("ok"));
            }
        }

        /// <summary>
        /// True when the group label holds one of the fixed English or Arabic names that
        /// SearchBar_TextChanged also checks; such groups skip the region filter.
        /// </summary>
        bool IsFundorTr
        {
            get
            {
                if (currGroup.Text == "الصندوق" || currGroup.Text == "Fund" || currGroup.Text == "Equity capital" || currGroup.Text == "رأس المال" || currGroup.Text == "Purchases" || currGroup.Text == "المشتريات" || currGroup.Text == "The Sales" || currGroup.Text == "المبيعات")
                {
                    return true;
                }
                return false;
            }
        }

       /// <summary>
       /// Exports the rows of the current period as a PDF, after checking that there is data and
       /// asking for a file name.
       /// </summary>
       private async void Pdf_Clicked(object sender, EventArgs e)
        {
            try
            {
                App.ReportFileName = string.Empty;

                // With no type picked, the snapshot's type is reported as "All", matching the
                // unfiltered rows.
                if (pickOfType.SelectedIndex == -1)
                    _RepClass.TrType = App._resourceApp.GetString("All");
                
                // lstDate is filled by OnAppearing or by SearchBar_TextChanged, so the export uses
                // the last statement computed.
                if (lstDate.Count <= 0)
                {
                    await DisplayAlert(App._resourceApp.GetString("Rprt"), App._resourceApp.GetString("noData"), App._resourceApp.GetString("ok"));
                    return;
                }

                // DisplayPromptAsync returns null on Cancel, so the pattern match fails and
                // nothing is exported; "SmartAccRep" is the suggested name.
                if (await this.DisplayPromptAsync(App._resourceApp.GetString("Name"), App._resourceApp.GetString("FileName"), "OK", "Cancel", null, -1, null, "SmartAccRep") is string fileName)
                {
                    // The chosen name and the "pdf" extension go through HelpClass.GetFileName,
                    // and the result is stored in App.ReportFileName.
                    App.ReportFileName = HelpClass.GetFileName(fileName, "pdf");

                    // Company details come from the Company_INFO row with Id 1.
                    Company_INFO _Company = await new SARepository<Company_INFO>(App.Database).GetAsync(a => a.Id == 1);
                    
                    // A specific region is added to the group name, so group "Sales" with region
                    // "North" gives "Sales (North) ".
                    _RepClass.CurrGroup = (RegionName == null || RegionName.Name == App._resourceApp.GetString("All")) ? currGroup.Text : currGroup.Text + " (" + RegionName.Name + ") ";  
                    
                    // The rows, the snapshot and the company record are passed as one list, in
                    // this order, to the platform's DetailReport implementation.
                    var _entyTran = new List<object> { lstDate, _RepClass, _Company };
                    DependencyService.Get<IFontPath>().DetailReport(_entyTran);
                }
            }
            catch (Exception ex)
            { await DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok")); }

        }
        
        /// <summary>
        /// Same checks and data package as Pdf_Clicked, but writes an .xlsx file through
        /// ExcelHelper using the Detail layout.
        /// </summary>
        async void Excel_Clicked(object sender, EventArgs e)
        {
            try
            {
                App.ReportFileName = string.Empty;

                if (pickOfType.SelectedIndex == -1)
                    _RepClass.TrType = App._resourceApp.GetString("All");

                if (lstDate.Count <= 0)
                {
                    await DisplayAlert(App._resourceApp.GetString("Rprt"), App._resourceApp.GetString("noData"), App._resourceApp.GetString("ok"));
                    return;
                }

                // Cancelling the prompt returns null and skips the export; "ExcelSmartAcc" is the
                // suggested name.
                if (await this.DisplayPromptAsync(App._resourceApp.GetString("Name"), App._resourceApp.GetString("FileName"), "OK", "Cancel", null, -1, null, "ExcelSmartAcc") is string fileName)
                {
                    App.ReportFileName = HelpClass.GetFileName(fileName, "xlsx");

                    Company_INFO _Company = await new SARepository<Company_INFO>(App.Database).GetAsync(a => a.Id == 1);

                    _RepClass.CurrGroup = (RegionName == null || RegionName.Name == App._resourceApp.GetString("All")) ? currGroup.Text : currGroup.Text + " (" + RegionName.Name + ") ";

                    var _entyTran = new List<object> { lstDate, _RepClass, _Company };

                    // The Excel write is awaited, so its errors reach the catch below and are
                    // shown in an alert.
                    await ExcelHelper.WriteToExcel(_entyTran, ExcelReport.Detail);
                }
            }
            catch (Exception ex)
            { await DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok")); }
        }

        /// <summary>
        /// Opens the help popup with the argument 8; any exception from pushing it is ignored.
        /// </summary>
        void Question_Clicked(Object sender, EventArgs e)
        {
            try
            {
                PopupNavigation.Instance.PushAsync(new HelpPage(8));
            }
            catch
            { }
        }

    }
}
