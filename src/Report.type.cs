/*
 * Recomputes the report page when a transaction type is picked, and opens the user search popup.
 * The type handler reads the cached _TranList and filters it by the search box, the currency group
 * label and the chosen type into three lists. working holds every matching row regardless of date,
 * lstDate holds rows from _FromDate to _ToDate and becomes the list's source, and initlst holds
 * rows before _FromDate. An optional region filter narrows all three, and then the balance labels
 * and footer totals are derived from them. The shown texts are then copied into a new _RepClass,
 * so every label must be set before that snapshot is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartAccount.Models;
using Rg.Plugins.Popup.Services;
using System.Data;
using Spire.Xls;
using System.Net.NetworkInformation;
using Xamarin.Essentials;

namespace SmartAccount
{
    public partial class Report : ContentPage
    {
        /// <summary>
        /// Runs on each change of the type picker. Without loaded transactions it does nothing. Any
        /// exception thrown inside, such as a null selected item or a bad group index, is reported
        /// in an alert instead of propagating.
        /// </summary>
        private void pickOfType_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // A null _TranList skips the whole refresh, leaving the list, labels and _RepClass
                // as they were.
                if (_TranList != null)
                {
                    // working is local, while lstDate and initlst are page fields. All three are
                    // reset here so that every branch below fills them from scratch.
                    List<Transaction> working = null;
                    lstDate = null;
                    initlst = null;
                    bool searchedUser = false;
                    // The selected TranType supplies both the button caption and TypeId. Later
                    // lambdas read TypeId when they filter by type.
                    Picker selectedTranType_Picker = sender as Picker;
                    TranType selectedTranType = selectedTranType_Picker.SelectedItem as TranType;
                    BtnPkrType.Text = selectedTranType.Tran_Type;
                    TypeId = selectedTranType.Id;
                    // for searchbar          
                    if (!string.IsNullOrEmpty(Searchbar.Text))
                    {
                        // A non-empty search box means a user was chosen through the search popup,
                        // so the rows are restricted to userSelected instead of to a group.
                        if (Searchbar.Text != App._resourceApp.GetString("Treasury") || Searchbar.Text != App._resourceApp.GetString("eqCapital"))
                        {
                            // Either no type is selected or "All" is shown, so the type is not
                            // filtered. Only the user and CurrId narrow the rows.
                            if (pickOfType.SelectedIndex == -1 || BtnPkrType.Text == App._resourceApp.GetString("All"))
                            {
                                // Comparisons use .Date on both sides, so the range is inclusive
                                // and ignores time of day. For example, a row at 23:59 on
                                // _ToDate's day is in lstDate, while one on the day before
                                // _FromDate goes to initlst.
                                working = _TranList.Where(d => d.UserId == userSelected.Id && d.CurrencyId == CurrId).ToList();
                                lstDate = _TranList.Where(d =>
                                d.UserId == userSelected.Id &&
                                d.CurrencyId == CurrId &&
                                DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 &&
                                DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                                initlst = _TranList.Where(d =>
                                d.UserId == userSelected.Id &&
                                d.CurrencyId == CurrId &&
                                DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                                list.ItemsSource = lstDate;
                            }
                            else
                            {
                                // This is the same three-way split as above, with TranTypeId ==
                                // TypeId added to every filter.
                                working = _TranList.Where(a => a.UserId == userSelected.Id && a.CurrencyId == CurrId && a.TranTypeId == TypeId).ToList();
                                lstDate = _TranList.Where(d =>
                                d.UserId == userSelected.Id &&
                                d.CurrencyId == CurrId &&
                                d.TranTypeId == TypeId &&
                                DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 &&
                                DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                                initlst = _TranList.Where(d =>
                                d.UserId == userSelected.Id &&
                                d.CurrencyId == CurrId &&
                                d.TranTypeId == TypeId &&
                                DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                                list.ItemsSource = lstDate;
                            }
                            // Marks the user search as handled, so the group-based filtering below
                            // is skipped.
                            searchedUser = true;
                        }
                    }
                    // With no user search in effect, the search text is cleared. The snapshot
                    // below then records an empty search name, and the later search-box check
                    // falls through to the group path.
                    if (!searchedUser)
                    {
                        // clears for other cases
                        Searchbar.Text = string.Empty;
                        // Branches first on whether the type caption is "All", then on whether the
                        // currency group label is "All".
                        if (BtnPkrType.Text == App._resourceApp.GetString("All"))
                        {
                            if (currGroup.Text == App._resourceApp.GetString("All"))
                            {
                                if (pickOfType.SelectedIndex == -1 || BtnPkrType.Text == App._resourceApp.GetString("All"))
                                {
                                    // For the "All" group, rows with UserId 1 or 2 are excluded
                                    // and only rows with Owner 0 are kept, in all three lists
                                    // alike.
                                    working = _TranList.Where(d => d.CurrencyId == CurrId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0).ToList();
                                    lstDate = _TranList.Where(d => d.CurrencyId == CurrId &&
                                d.UserId != 1 && d.UserId != 2 && d.Owner == 0 &&
                                DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 &&
                                DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                                    initlst = _TranList.Where(d => d.CurrencyId == CurrId &&
                                d.UserId != 1 && d.UserId != 2 && d.Owner == 0 &&
                                DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                                    list.ItemsSource = lstDate;
                                }
                                else
                                {
                                    working = _TranList.Where(d => d.CurrencyId == CurrId && d.TranTypeId == TypeId &&
                                    d.UserId != 1 && d.UserId != 2 && d.Owner == 0
                                    ).ToList();
                                    lstDate = _TranList.Where(d => d.CurrencyId == CurrId && d.TranTypeId == TypeId &&
                                d.UserId != 1 && d.UserId != 2 && d.Owner == 0 &&
                                DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 &&
                                DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                                    initlst = _TranList.Where(d => d.CurrencyId == CurrId && d.TranTypeId == TypeId &&
                                d.UserId != 1 && d.UserId != 2 && d.Owner == 0 &&
                                DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                                    list.ItemsSource = lstDate;
                                }
                            }
                            else
                            {
                                // userGroup is used as a 1-based position in UsrGrp. For example,
                                // userGroup 3 reads UsrGrp[2], and a value of 0 would index -1 and
                                // throw into the catch below. The match goes through each row's
                                // User.UserGroupId.
                                working = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId).ToList();
                                lstDate = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId &&
                                DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 &&
                                DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                                initlst = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId &&
                                DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                                list.ItemsSource = lstDate;
                            }
                        }
                        else
                        {
                            // In this branch the type caption is not "All", so rows are filtered
                            // by TypeId unless the picker has no selected index.
                            if (currGroup.Text == App._resourceApp.GetString("All"))
                            {
                                if (pickOfType.SelectedIndex == -1 || BtnPkrType.Text == App._resourceApp.GetString("All"))
                                {
                                    working = _TranList.Where(d =>
                                  d.CurrencyId == CurrId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0).ToList();
                                    lstDate = _TranList.Where(d => d.CurrencyId == CurrId &&
                                  d.UserId != 1 && d.UserId != 2 && d.Owner == 0 &&
                                  DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 &&
                                DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                                    initlst = _TranList.Where(d => d.CurrencyId == CurrId &&
                                  d.UserId != 1 && d.UserId != 2 && d.Owner == 0 &&
                                  DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                                    list.ItemsSource = lstDate;
                                }
                                else
                                {
                                    working = _TranList.Where(d => d.CurrencyId == CurrId &&
                                  d.TranTypeId == TypeId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0).ToList();
                                    lstDate = _TranList.Where(d => d.CurrencyId == CurrId && d.TranTypeId == TypeId &&
                                  d.UserId != 1 && d.UserId != 2 && d.Owner == 0 &&
                                  DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 &&
                                  DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                                    initlst = _TranList.Where(d => d.CurrencyId == CurrId && d.TranTypeId == TypeId &&
                                  d.UserId != 1 && d.UserId != 2 && d.Owner == 0 &&
                                  DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                                    list.ItemsSource = lstDate;
                                }
                            }
                            else
                            {
                                // A specific group combined with a specific type filters by group,
                                // currency and TypeId together.
                                working = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id &&
                                d.CurrencyId == CurrId && d.TranTypeId == TypeId).ToList();
                                lstDate = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id &&
                                d.CurrencyId == CurrId && d.TranTypeId == TypeId &&
                                DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 &&
                                DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                                initlst = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id &&
                                d.CurrencyId == CurrId && d.TranTypeId == TypeId &&
                                DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                                list.ItemsSource = lstDate;
                            }
                        }
                    }
                    // The region filter runs after the branches above and narrows all three lists,
                    // so both totals and balances reflect it. It applies only when a region other
                    // than "All" is picked and IsFundorTr is false.
                    if (PickOfRegion.SelectedIndex != -1 && RegionName.Name != App._resourceApp.GetString("All") && !IsFundorTr)
                    {
                        working = working.Where(d => d.User.RegionId == RegionName.Id).ToList();
                        lstDate = lstDate.Where(d => d.User.RegionId == RegionName.Id).ToList();
                        initlst = initlst.Where(d => d.User.RegionId == RegionName.Id).ToList();
                        list.ItemsSource = lstDate;
                    }
                    // The balance spans all dates in working and is negated to credit minus debit.
                    // For example, debits of 300 and credits of 500 give 200, labelled Credit,
                    // while the reverse gives -200, labelled Debit. Zero is labelled Credit.
                    decimal amnt = working.Sum(item => item.Debit) - working.Sum(item => item.Credit);
                    amnt *= -1;
                    Amnt.Text = string.Format(App.AmtFormat, amnt);
                    if (amnt < 0)
                        DescAmnt.Text = App._resourceApp.GetString("Debit") + " : ";
                    else
                        DescAmnt.Text = App._resourceApp.GetString("Credit") + " : ";
                    // The footer texts are cleared first, so an empty date range leaves no totals
                    // from a previous selection.
                    FTotal.Text = string.Empty;
                    FDebit.Text = string.Empty;
                    FCredit.Text = string.Empty;
                    if (lstDate.Count > 0)
                    {
                        currentBal.IsVisible = true;
                        FooterTotal.IsVisible = true;
                        // The range totals come from lstDate. diffDC is credit minus debit in the
                        // same way as amnt. For example, a debit of 120 and a credit of 80 give
                        // -40, which is labelled Debit, as is 0.
                        decimal _debit = lstDate.Sum(item => item.Debit);
                        decimal _credit = lstDate.Sum(item => item.Credit);
                        decimal diffDC = (_debit - _credit) * -1;
                        // The opening balance is credit minus debit over rows dated before
                        // _FromDate. It is green when positive and red when negative. At zero the
                        // previous text colour is kept.
                        decimal originalBalance = (initlst.Sum(item => item.Debit) - initlst.Sum(item => item.Credit)) * -1;
                        currentBal.Text = App._resourceApp.GetString("Intbal") + string.Format(App.AmtFormat, originalBalance);
                        if (originalBalance > 0)
                            currentBal.TextColor = Color.Green;
                        if (originalBalance < 0)
                            currentBal.TextColor = Color.Red;
                            FTotal.Text = string.Format(App.AmtFormat, diffDC);
                        FDebit.Text = string.Format(App.AmtFormat, _debit);
                        FCredit.Text = string.Format(App.AmtFormat, _credit);
                        if (diffDC > 0) Ttype.Text = App._resourceApp.GetString("Credit");
                        else Ttype.Text = App._resourceApp.GetString("Debit");
                    }
                    else
                    {
                        currentBal.IsVisible = false;
                        currentBal.Text = string.Empty;
                        FooterTotal.IsVisible = false;
                    }
                    // sets RepClass 
                    if (!string.IsNullOrEmpty(Searchbar.Text))
                    {
                        if (Searchbar.Text != App._resourceApp.GetString("Treasury") || Searchbar.Text != App._resourceApp.GetString("eqCapital"))
                        {
                            _RepClass = null;
                            // The snapshot copies the label texts as they are at this moment, not
                            // the lists, so it must come after all the labels above are set.
                            _RepClass = new RepClass()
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
                            return;
                        }
                    }
                    // Before the snapshot, the group label is set from UsrGrp with the same
                    // 1-based userGroup index used in the filters.
                    currGroup.Text = UsrGrp[userGroup - 1].Name;
                    _RepClass = null;
                    _RepClass = new RepClass()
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
            catch (Exception ex)
            {
                // DisplayAlert is not awaited, so the handler returns while the alert is still
                // showing.
                Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"),
                    ex.Message, App._resourceApp.GetString("ok"));
            }
        }
        #region search transactions for a user
        /// <summary>
        /// Opens the search popup only when _bool is already true. When it is false, the press only
        /// sets it to true, so the popup opens from the next press on.
        /// </summary>
        private void Searchbar_SearchButtonPressed(object sender, EventArgs e)
        {
            if (_bool)
            {
                // Each press creates a new Search page and subscribes SearchSucceed to it. The
                // push is not awaited, and the search bar then loses focus.
                Search page = new Search();
                page.SearchSucceeded += SearchSucceed;
                PopupNavigation.Instance.PushAsync(page);
            }
            _bool = true;
            Searchbar.Unfocus();
        }
        #endregion
    }
}
