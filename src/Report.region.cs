/*
 * Rebuilds the report's transaction list and balance figures whenever the region picker changes.
 * The handler picks one of several filters over the cached _TranList from the search text, the
 * type picker and the user-group label. Each filter produces three lists: every matching
 * transaction, those inside the chosen date range, and those dated before it. A region filter may
 * then narrow all three lists. The lists drive the running balance, the opening balance and the
 * footer totals, and the shown text is then copied into a new _RepClass snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using SmartAccount.Models;
using SmartAccount.CustomControls;
using Xamarin.Forms.Xaml;
using Region = SmartAccount.Models.Region;

namespace SmartAccount
{
    public partial class Report : ContentPage
    {
        /// <summary>
        /// Runs only when _TranList has been loaded; otherwise nothing on the page changes. Any
        /// exception thrown inside, such as a selected item that is not a Region, is caught and
        /// ignored, so fields already reset before the failure stay reset.
        /// </summary>
        void PickRegion_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (_TranList != null)
                {
                    // The sender is taken as a Picker holding Region items; the region filter
                    // further down reads RegionName rather than this selected item.
                    Picker pickonregion = sender as Picker;
                    Region reg = pickonregion.SelectedItem as Region;
                    int rid = reg.Id;
                    List<Transaction> lstpre = null;
                    // lstDate and initlst are reset before the branches so no list from an earlier
                    // filter survives; every branch below assigns all three lists.
                    lstDate = null;
                    initlst = null;
                    
                    // Text in the search bar switches the filter to the single selected user, and
                    // the user-group label is not consulted on this path.
                    if (!string.IsNullOrEmpty(Searchbar.Text))
                    {
                        // The type filter is skipped when no type is picked or when the type
                        // button shows the localized "All" text; otherwise TranTypeId must equal
                        // TypeId.
                        if (pickOfType.SelectedIndex == -1 || BtnPkrType.Text == App._resourceApp.GetString("All"))
                        {
                            lstpre = _TranList.Where(d => d.UserId == userSelected.Id && d.CurrencyId == CurrId).ToList();
                            // Comparisons use only the date part, so the range is inclusive at
                            // both ends. For a range from day 1 to day 31, a transaction late on
                            // day 31 is kept.
                            lstDate = _TranList.Where(d => d.UserId == userSelected.Id && d.CurrencyId == CurrId && DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                            // initlst holds everything strictly before the start day, and its sum
                            // later becomes the opening balance.
                            initlst = _TranList.Where(d => d.UserId == userSelected.Id && d.CurrencyId == CurrId && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                            list.ItemsSource = lstDate;
                        }

                        else
                        {
                            lstpre = _TranList.Where(a => a.UserId == userSelected.Id && a.CurrencyId == CurrId && a.TranTypeId == TypeId).ToList();
                            lstDate = _TranList.Where(d => d.UserId == userSelected.Id && d.CurrencyId == CurrId && d.TranTypeId == TypeId && DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                            initlst = _TranList.Where(d => d.UserId == userSelected.Id && d.CurrencyId == CurrId && d.TranTypeId == TypeId && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                            list.ItemsSource = lstDate;
                        }
                    }

                    else if (pickOfType.SelectedIndex == -1 || BtnPkrType.Text == App._resourceApp.GetString("All"))
                    {
                        // With no search text, the localized "All" group label selects every
                        // transaction whose UserId is neither 1 nor 2 and whose Owner is 0. Any
                        // other label filters by one user group.
                        if (currGroup.Text == App._resourceApp.GetString("All"))
                        {
                            // This repeats the outer type test with the same values, so on this
                            // path the branch without a type filter is the one taken.
                            if (pickOfType.SelectedIndex == -1 || BtnPkrType.Text == App._resourceApp.GetString("All"))
                            {
                                lstpre = _TranList.Where(d => d.CurrencyId == CurrId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0).ToList();
                                lstDate = _TranList.Where(d => d.CurrencyId == CurrId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0 && DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                                initlst = _TranList.Where(d => d.CurrencyId == CurrId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0 && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                                list.ItemsSource = lstDate;
                            }

                            else
                            {
                                lstpre = _TranList.Where(d => d.CurrencyId == CurrId && d.TranTypeId == TypeId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0).ToList();
                                lstDate = _TranList.Where(d => d.CurrencyId == CurrId && d.TranTypeId == TypeId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0 && DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                                initlst = _TranList.Where(d => d.CurrencyId == CurrId && d.TranTypeId == TypeId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0 && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                                list.ItemsSource = lstDate;
                            }
                        }
                        else
                        {
                            // userGroup is used as a one-based position in UsrGrp, so a value of 1
                            // reads UsrGrp[0]. A value of 0 throws, and the catch ends the
                            // handler.
                            lstpre = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId).ToList();
                            lstDate = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId && DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                            initlst = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                            list.ItemsSource = lstDate;
                        }
                    }
                    else
                    {
                        // This has the same structure as the branch above, but it is reached only
                        // when a specific type is chosen, so the TypeId filter also applies to the
                        // group filter.
                        if (currGroup.Text == App._resourceApp.GetString("All"))
                        {
                            // Re-evaluating the outer test here yields false, so the type-filtered
                            // lists below are the ones built.
                            if (pickOfType.SelectedIndex == -1 || BtnPkrType.Text == App._resourceApp.GetString("All"))
                            {
                                lstpre = _TranList.Where(d => d.CurrencyId == CurrId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0).ToList();
                                lstDate = _TranList.Where(d => d.CurrencyId == CurrId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0 && DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                                initlst = _TranList.Where(d => d.CurrencyId == CurrId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0 && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                                list.ItemsSource = lstDate;
                            }

                            else
                            {
                                lstpre = _TranList.Where(d => d.CurrencyId == CurrId && d.TranTypeId == TypeId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0).ToList();
                                lstDate = _TranList.Where(d => d.CurrencyId == CurrId && d.TranTypeId == TypeId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0 && DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                                initlst = _TranList.Where(d => d.CurrencyId == CurrId && d.TranTypeId == TypeId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0 && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                                list.ItemsSource = lstDate;
                            }
                        }
                        else
                        {
                            lstpre = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId && d.TranTypeId == TypeId).ToList();
                            lstDate = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId && d.TranTypeId == TypeId && DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                            initlst = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId && d.TranTypeId == TypeId && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                            list.ItemsSource = lstDate;
                        }
                    }
                    // Region narrowing runs after the main filter and applies the same
                    // User.RegionId test to all three lists, so their totals stay consistent. It
                    // is skipped when no region is picked, when the region's name is the localized
                    // "All", or when IsFundorTr is set.
                    if(PickOfRegion.SelectedIndex != -1 && RegionName.Name != App._resourceApp.GetString("All") && !IsFundorTr)
                    {
                        lstpre = lstpre.Where(d => d.User.RegionId == RegionName.Id).ToList();
                        lstDate = lstDate.Where(d => d.User.RegionId == RegionName.Id).ToList();
                        initlst = initlst.Where(d => d.User.RegionId == RegionName.Id).ToList();
                        list.ItemsSource = lstDate;                       
                    }

                    // The running balance covers every date and is credits minus debits. For
                    // example, debits of 300 and credits of 500 give (300 − 500) × −1 = 200.
                    decimal cb = (lstpre.Sum(item => item.Debit) - lstpre.Sum(item => item.Credit)) * -1;

                    Amnt.Text = String.Format(App.AmtFormat, cb);
                    // A negative balance is labelled Debit; a zero or positive balance is labelled
                    // Credit.
                    if (cb < 0)
                    {
                        DescAmnt.Text = App._resourceApp.GetString("Debit") + " : ";
                    }
                    else
                    {
                        DescAmnt.Text = App._resourceApp.GetString("Credit") + " : ";
                    }

                    // The footer fields and opening balance are cleared first so an empty period saves
                    // empty totals into the report settings, not values left from an earlier filter.
                    currentBal.Text = string.Empty;
                    FTotal.Text = string.Empty;
                    FDebit.Text = string.Empty;
                    FCredit.Text = string.Empty;

                    // The footer and opening balance appear only when the period has at least one
                    // transaction. Otherwise both are hidden and keep the empty text set above.
                    if (lstDate.Count > 0)
                    {
                        currentBal.IsVisible = true;
                        FooterTotal.IsVisible = true;
                        decimal dval = lstDate.Sum(item => item.Debit);
                        decimal cval = lstDate.Sum(item => item.Credit);
                        decimal totalval = (dval - cval) * -1;
                        // The opening balance uses the same credit-minus-debit sign as the running
                        // balance, but counts only transactions before the start day.
                        decimal initval = (initlst.Sum(item => item.Debit) - initlst.Sum(item => item.Credit)) * -1;

                        currentBal.Text = App._resourceApp.GetString("Intbal") + string.Format(App.AmtFormat, initval);
                        // A zero opening balance keeps whatever colour the label had before.
                        if (initval > 0)
                        {
                            currentBal.TextColor = Color.Green;
                        }
                        if (initval < 0)
                        {
                            currentBal.TextColor = Color.Red;
                        }
                        FTotal.Text = string.Format(App.AmtFormat, totalval);
                        FDebit.Text = string.Format(App.AmtFormat, dval);
                        FCredit.Text = string.Format(App.AmtFormat, cval);

                        // Unlike the running balance label, a zero period total is labelled Debit
                        // here, since only a strictly positive total counts as Credit.
                        if (totalval > 0)
                        {
                            Ttype.Text = App._resourceApp.GetString("Credit");
                        }
                        else
                        {
                            Ttype.Text = App._resourceApp.GetString("Debit");
                        }
                    }
                    else
                    {
                        currentBal.IsVisible = false;
                        FooterTotal.IsVisible = false;
                    }

                    // The snapshot stores the displayed strings, not the numbers. It therefore
                    // carries the localized amount format and any empty footer values left by an
                    // empty period.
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
            catch (Exception)
            {

            }
        }
    }
}
