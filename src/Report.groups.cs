/*
 * Steps the report one user group forward or back and rebuilds everything shown for the newly
 * selected group. Both handlers move the shared 1-based `userGroup` cursor over `UsrGrp` and use
 * the `Max` and `Min` flags to stop at either end. They then rebuild three transaction lists from
 * `_TranList`: every date, the From..To range, and before From. Next they filter by group or by
 * the "All" rules, transaction type, currency and region, and bind the range list to `list`. Last,
 * they refill the balance and footer labels and snapshot those label texts into `_RepClass`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Essentials;
using Plugin.Messaging;
using Spire.Xls;
using SmartAccount.Models;

namespace SmartAccount
{
    public partial class Report : ContentPage
    {
        /// <summary>
        /// Advances to the next user group. Nothing happens while `_TranList` is null or `Max` is
        /// set, and `Back_Clicked` is the only thing that clears `Max`.
        /// </summary>
        private void Forward_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (_TranList != null)
                {
                    if (!Max)
                    {
                        _bool = true;
                        Searchbar.Text = string.Empty;
                        // Stepping forward leaves the first group, so `Min` is cleared and
                        // `Back_Clicked` can move again.
                        Min = false;
                        userGroup++;
                        // `userGroup` is 1-based, so the group shown is `UsrGrp[userGroup - 1]`.
                        // Past the last group, the else branch undoes the increment.
                        if (userGroup > 0 && userGroup <= UsrGrp.Count)
                        {
                            List<Transaction> lst = null;
                            // The shared lists are reset before refilling, so no earlier group's
                            // rows survive into the new view.
                            lstDate = null;
                            initlst = null;
                            // The "All" pseudo-group is recognised by its localized display name,
                            // not by an id, so a real group with that exact name would be treated
                            // the same way.
                            currGroup.Text = UsrGrp[userGroup - 1].Name;
                            // For "All", group membership is ignored, but users 1 and 2 are
                            // excluded and only rows with `Owner == 0` are kept.
                            if (currGroup.Text == App._resourceApp.GetString("All"))
                            {
                                // With no type picked (index -1) or the type button showing "All",
                                // no `TranTypeId` filter is applied.
                                if (pickOfType.SelectedIndex == -1 || BtnPkrType.Text == App._resourceApp.GetString("All"))
                                {
                                    // `lst` ignores the date range. It only feeds the overall
                                    // balance in `Amnt`, not the list or the footer.
                                    lst = _TranList.Where(d => d.CurrencyId == CurrId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0).ToList();
                                    // Both bounds are inclusive and compare `.Date` only, so a
                                    // transaction late on the To day is still included.
                                    lstDate = _TranList.Where(d => (d.CurrencyId == CurrId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0)
                                        && (DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0)).ToList();
                                    // `initlst` holds rows strictly before the From day. Its net
                                    // gives the opening balance shown in `currentBal`.
                                    initlst = _TranList.Where(d => d.CurrencyId == CurrId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0 && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                                    // Only the in-range rows are bound to the list view.
                                    list.ItemsSource = lstDate;
                                }
                                else
                                {
                                    lst = _TranList.Where(d => d.CurrencyId == CurrId && d.TranTypeId == TypeId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0).ToList();
                                    lstDate = _TranList.Where(d => (d.CurrencyId == CurrId && d.TranTypeId == TypeId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0)
                                        && (DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0)).ToList();
                                    initlst = _TranList.Where(d => d.CurrencyId == CurrId && d.TranTypeId == TypeId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0
                                        && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                                    list.ItemsSource = lstDate;
                                }
                            }
                            else
                            {
                                if (pickOfType.SelectedIndex == -1 || BtnPkrType.Text == App._resourceApp.GetString("All"))
                                {
                                    // A named group is matched through `d.User.UserGroupId`. This
                                    // branch neither excludes users 1 and 2 nor checks `Owner`,
                                    // and a transaction whose `User` is null throws and lands in
                                    // the catch below.
                                    lst = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId).ToList();
                                    lstDate = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId
                                        && (DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0)).ToList();
                                    initlst = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId
                                        && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                                    list.ItemsSource = lstDate;
                                }
                                else
                                {
                                    lst = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId && d.TranTypeId == TypeId).ToList();
                                    lstDate = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId && d.TranTypeId == TypeId
                                    && (DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0)).ToList();
                                    initlst = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId && d.TranTypeId == TypeId
                                        && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                                    list.ItemsSource = lstDate;
                                }
                            }

                            // The region filter runs after the group and type filters and narrows
                            // all three lists alike. It is skipped when `IsFundorTr` is set, or
                            // when no region or "All" is picked.
                            if (PickOfRegion.SelectedIndex != -1 && RegionName.Name != App._resourceApp.GetString("All"))
                            {
                                if (!IsFundorTr)
                                {
                                    lst = lst.Where(d => d.User.RegionId == RegionName.Id).ToList();
                                    lstDate = lstDate.Where(d => d.User.RegionId == RegionName.Id).ToList();
                                    initlst = initlst.Where(d => d.User.RegionId == RegionName.Id).ToList();
                                    list.ItemsSource = lstDate;
                                }
                            }
                            DescAmnt.Text = string.Empty;
                            // Net is credits minus debits over all dates. For example, debits of
                            // 100 and credits of 30 give (100 - 30) * -1 = -70.
                            decimal amt = (lst.Sum(item => item.Debit) - lst.Sum(item => item.Credit)) * -1;
                            Amnt.Text = string.Format(App.AmtFormat, amt);
                            // A negative net is labelled Debit, so -70 reads "Debit : ". Zero or
                            // positive is labelled Credit.
                            DescAmnt.Text = amt < 0 ? App._resourceApp.GetString("Debit") + " : " : App._resourceApp.GetString("Credit") + " : ";
                            // The footer labels are blanked first, so an empty period leaves no
                            // stale totals in the summary built below.
                            FTotal.Text = string.Empty;
                            FDebit.Text = string.Empty;
                            FCredit.Text = string.Empty;
                            // With no rows in the range, the opening balance and footer are hidden
                            // instead of showing zero totals.
                            if (lstDate.Count > 0)
                            {
                                currentBal.IsVisible = true;
                                FooterTotal.IsVisible = true;
                                decimal dtotal = lstDate.Sum(item => item.Debit);
                                decimal ctotal = lstDate.Sum(item => item.Credit);
                                // `total` uses the same credit-minus-debit sign as `amt`, but
                                // covers only the selected range.
                                decimal total = (dtotal - ctotal) * -1;
                                // Opening balance: for example, earlier debits 50 and credits 80
                                // give (50 - 80) * -1 = 30, shown green.
                                decimal _initbal = (initlst.Sum(item => item.Debit) - initlst.Sum(item => item.Credit)) * -1;
                                currentBal.Text = App._resourceApp.GetString("Intbal") + string.Format(App.AmtFormat, _initbal);
                                // At exactly zero neither branch runs, so the label keeps whatever
                                // colour it had before.
                                if (_initbal > 0)
                                    currentBal.TextColor = Color.Green;
                                if (_initbal < 0)
                                    currentBal.TextColor = Color.Red;
                                FTotal.Text = string.Format(App.AmtFormat, total);
                                FDebit.Text = string.Format(App.AmtFormat, dtotal);
                                FCredit.Text = string.Format(App.AmtFormat, ctotal);
                                // A zero range total is labelled Debit. `Ttype` is not reset in
                                // the empty branch and simply stays hidden with the footer.
                                if (total > 0)
                                    Ttype.Text = App._resourceApp.GetString("Credit");
                                else
                                    Ttype.Text = App._resourceApp.GetString("Debit");
                            }
                            else
                            {
                                currentBal.IsVisible = false;
                                FooterTotal.IsVisible = false;
                                currentBal.Text = string.Empty;
                            }
                            // The summary is rebuilt from the label texts just set, so it holds
                            // formatted strings, not numbers; when the footer is hidden, debit,
                            // credit, difference and opening balance are empty.
                            _RepClass = null;
                            // `_searchName` takes the search bar text that was cleared at the
                            // start of this handler. `_initbal` holds the whole "Intbal" label
                            // text, prefix included.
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
                        else
                        {
                            // Past the last group, the cursor goes back to the last valid index
                            // and `Max` blocks further forward clicks.
                            Max = true;
                            userGroup--;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the queries or labels is reported in an alert. The alert task
                // is not awaited, and changes already made, such as the new `userGroup` value or
                // group label, remain.
                Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"),
                       ex.Message, App._resourceApp.GetString("ok"));
            }
        }

        /// <summary>
        /// Moves to the previous user group with the same rebuild steps as `Forward_Clicked`.
        /// Nothing happens while `_TranList` is null or `Min` is set, and `Forward_Clicked` is the
        /// only thing that clears `Min`.
        /// </summary>
        private void Back_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (_TranList != null)
                {
                    if (!Min)
                    {
                        _bool = true;
                        Searchbar.Text = string.Empty;
                        // Stepping back leaves the last group, so `Max` is cleared and
                        // `Forward_Clicked` can move again.
                        Max = false;
                        userGroup--;
                        // Only the lower bound is checked here. The upper bound holds because
                        // `Forward_Clicked` never leaves `userGroup` above `UsrGrp.Count`.
                        if (userGroup > 0)
                        {
                            List<Transaction> lst = null;
                            lstDate = null;
                            initlst = null;
                            currGroup.Text = UsrGrp[userGroup - 1].Name;
                            // Same "All" test by localized display name as in `Forward_Clicked`,
                            // excluding users 1 and 2 and non-zero `Owner`.
                            if (currGroup.Text == App._resourceApp.GetString("All"))
                            {
                                if (pickOfType.SelectedIndex == -1 || BtnPkrType.Text == App._resourceApp.GetString("All"))
                                {
                                    lst = _TranList.Where(d => d.CurrencyId == CurrId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0).ToList();
                                    // Range list with inclusive, date-only bounds, as in the
                                    // forward handler.
                                    lstDate = _TranList.Where(d => (d.CurrencyId == CurrId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0)
                                        && (DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0)).ToList();
                                    // Rows strictly before the From day, used only for the opening
                                    // balance.
                                    initlst = _TranList.Where(d => d.CurrencyId == CurrId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0
                                        && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                                    list.ItemsSource = lstDate;
                                }
                                else
                                {
                                    lst = _TranList.Where(d => d.CurrencyId == CurrId && d.TranTypeId == TypeId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0).ToList();
                                    lstDate = _TranList.Where(d => (d.CurrencyId == CurrId && d.TranTypeId == TypeId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0)
                                        && (DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0)).ToList();
                                    initlst = _TranList.Where(d => d.CurrencyId == CurrId && d.TranTypeId == TypeId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0
                                        && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                                    list.ItemsSource = lstDate;
                                }
                            }
                            else
                            {
                                if (pickOfType.SelectedIndex == -1 || BtnPkrType.Text == App._resourceApp.GetString("All"))
                                {
                                    // A named group is matched via `d.User.UserGroupId`, with no
                                    // user or owner exclusions. A null `User` throws into the
                                    // catch below.
                                    lst = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId).ToList();
                                    lstDate = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId
                                        && (DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0)).ToList();
                                    initlst = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId
                                        && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                                    list.ItemsSource = lstDate;
                                }
                                else
                                {
                                    lst = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId && d.TranTypeId == TypeId).ToList();
                                    lstDate = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId && d.TranTypeId == TypeId
                                    && (DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0)).ToList();
                                    initlst = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId && d.TranTypeId == TypeId
                                        && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                                    list.ItemsSource = lstDate;
                                }

                            }
                            // The label is cleared before filtering and set again once the net is
                            // known.
                            DescAmnt.Text = string.Empty;
                            // Region narrowing applies to all three lists, and is skipped for
                            // `IsFundorTr` or when no region or "All" is picked.
                            if (PickOfRegion.SelectedIndex != -1 && RegionName.Name != App._resourceApp.GetString("All"))
                            {
                                if (!IsFundorTr)
                                {
                                    lst = lst.Where(d => d.User.RegionId == RegionName.Id).ToList();
                                    lstDate = lstDate.Where(d => d.User.RegionId == RegionName.Id).ToList();
                                    initlst = initlst.Where(d => d.User.RegionId == RegionName.Id).ToList();
                                    list.ItemsSource = lstDate;
                                }
                            }
                            // Overall net across all dates, credits minus debits. For example,
                            // debit 40 and credit 100 give 60, labelled Credit.
                            decimal amt = (lst.Sum(item => item.Debit) - lst.Sum(item => item.Credit)) * -1;
                            Amnt.Text = string.Format(App.AmtFormat, amt);
                            DescAmnt.Text = amt < 0 ? App._resourceApp.GetString("Debit") + " : " : App._resourceApp.GetString("Credit") + " : ";
                            // Footer labels are emptied so that the summary carries empty strings
                            // when the range has no rows.
                            FTotal.Text = string.Empty;
                            FDebit.Text = string.Empty;
                            FCredit.Text = string.Empty;
                            // An empty range hides the opening balance and footer.
                            if (lstDate.Count > 0)
                            {
                                currentBal.IsVisible = true;
                                FooterTotal.IsVisible = true;
                                decimal dtotal = lstDate.Sum(item => item.Debit);
                                decimal ctotal = lstDate.Sum(item => item.Credit);
                                decimal total = (dtotal - ctotal) * -1;
                                // Net of rows before the From day. Its sign picks green (positive)
                                // or red (negative), and zero leaves the colour unchanged.
                                decimal _initbal = (initlst.Sum(item => item.Debit) - initlst.Sum(item => item.Credit)) * -1;
                                currentBal.Text = App._resourceApp.GetString("Intbal") + string.Format(App.AmtFormat, _initbal);
                                if (_initbal > 0)
                                    currentBal.TextColor = Color.Green;
                                if (_initbal < 0)
                                    currentBal.TextColor = Color.Red;
                                FTotal.Text = string.Format(App.AmtFormat, total);
                                FDebit.Text = string.Format(App.AmtFormat, dtotal);
                                FCredit.Text = string.Format(App.AmtFormat, ctotal);
                                // A zero total falls to Debit, matching the forward handler.
                                if (total > 0)
                                    Ttype.Text = App._resourceApp.GetString("Credit");
                                else
                                    Ttype.Text = App._resourceApp.GetString("Debit");
                            }
                            else
                            {
                                currentBal.IsVisible = false;
                                FooterTotal.IsVisible = false;
                                currentBal.Text = string.Empty;
                            }
                            _RepClass = null;
                            // Rebuilt from the label texts just set, mirroring the summary in
                            // `Forward_Clicked`. The search name is the cleared search bar text.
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
                        else
                        {
                            // Below the first group, the cursor returns to index 1 and `Min`
                            // blocks further back clicks.
                            Min = true;
                            userGroup++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors surface as an unawaited alert, and the cursor and labels keep any changes
                // made before the failure.
                Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"),
                      ex.Message, App._resourceApp.GetString("ok"));
            }
        }
    }
}
