/*
 * Recomputes the transaction report whenever the start date changes. It filters the cached
 * _TranList by currency and then, depending on the search box, the type picker, the group label
 * and the region picker, by user, transaction type, user group and region. That gives three lists:
 * SelectList with no date limit for the overall balance, lstDate inside the date range and bound
 * to the list view, and initlst before the range for the opening balance. Sums over these lists
 * fill the balance, opening balance and footer labels, and those label texts are copied into a new
 * RepClass. It reads _ToDate, CurrId, TypeId, userSelected, UsrGrp and userGroup as already set on
 * the page, and any exception is shown in an alert.
 */
using Rg.Plugins.Popup.Extensions;
using SmartAccount.Models;
using SmartAccount.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using File = System.IO.File;

namespace SmartAccount
{
    public partial class Report : ContentPage
    {
        /// <summary>
        /// Handles DateSelected on the start-date picker. Only the start date comes from the event;
        /// the end date is the _ToDate field as it already stands.
        /// </summary>
        private void _DateFrom_DateSelected(object sender, DateChangedEventArgs e)
        {
            // The field is updated first because every query below reads _FromDate rather than
            // e.NewDate.
            _FromDate = e.NewDate;
            List<Transaction> SelectList = null;

            // Both shared lists are reset before filtering. If an exception is thrown part way,
            // they stay null instead of holding results from the previous filter.
            lstDate = null;
            initlst = null;

            try
            {
                // With no cached transactions nothing is recomputed, so the labels, the list view
                // and _RepClass all keep their previous values.
                if (_TranList != null)
                {

                    // A non-empty search box means one user was picked. That user's rows are
                    // filtered by userSelected.Id, and the group and the 1/2/Owner exclusions used
                    // in the other branches are not applied.
                    if (!string.IsNullOrEmpty(Searchbar.Text))
                    {

                        if (pickOfType.SelectedIndex == -1 || BtnPkrType.Text == App._resourceApp.GetString("All"))
                        {
                            // Date tests compare only the .Date parts, so time of day is ignored
                            // and both ends of the range are inclusive. For example, with a range
                            // from the 1st to the 5th, a row at 23:59 on the 5th is in lstDate,
                            // and a row on the 31st of the month before is in initlst.
                            SelectList = _TranList.Where(d => d.UserId == userSelected.Id && d.CurrencyId == CurrId).ToList();
                            lstDate = _TranList.Where(d => d.UserId == userSelected.Id && d.CurrencyId == CurrId && DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                            initlst= _TranList.Where(d => d.UserId == userSelected.Id && d.CurrencyId == CurrId && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();

                            list.ItemsSource = lstDate;
                        }
                        else
                        {
                            // SelectList has no date filter, so the balance in Amnt covers every
                            // date.
                            SelectList = _TranList.Where(a => a.UserId == userSelected.Id && a.CurrencyId == CurrId && a.TranTypeId == TypeId).ToList();

                            lstDate = _TranList.Where(d => d.UserId == userSelected.Id && d.CurrencyId == CurrId && d.TranTypeId == TypeId
                                && DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                            
                            initlst=_TranList.Where(d => d.UserId == userSelected.Id && d.CurrencyId == CurrId && d.TranTypeId == TypeId
                                && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();

                            list.ItemsSource = lstDate;
                        }
                        
                    }
                    else if (pickOfType.SelectedIndex == -1 || BtnPkrType.Text == App._resourceApp.GetString("All"))
                    {

                        if (currGroup.Text == App._resourceApp.GetString("All"))
                        {
                            if (pickOfType.SelectedIndex == -1 || BtnPkrType.Text == App._resourceApp.GetString("All"))
                            {
                                // The all-groups view leaves out rows whose UserId is 1 or 2 and
                                // rows whose Owner is nonzero, in all three lists alike.
                                SelectList = _TranList.Where(d => d.CurrencyId == CurrId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0).ToList();
                                lstDate = _TranList.Where(d => d.CurrencyId == CurrId 
                                    && d.UserId != 1 && d.UserId != 2 && d.Owner==0 &&DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                                initlst=_TranList.Where(d => d.CurrencyId == CurrId 
                                    && d.UserId != 1 && d.UserId != 2 && d.Owner==0 &&DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                                  

                                list.ItemsSource = lstDate;
                            }
                            else
                            {
                                SelectList = _TranList.Where(d => d.CurrencyId == CurrId && d.TranTypeId == TypeId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0).ToList();
                                lstDate = _TranList.Where(d => d.CurrencyId == CurrId && d.TranTypeId == TypeId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0
                                    && DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                                initlst=_TranList.Where(d => d.CurrencyId == CurrId && d.TranTypeId == TypeId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0
                                    && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();                                    

                                list.ItemsSource = lstDate;
                            }
                        }
                        else
                        {
                            // userGroup is used as a one-based position in UsrGrp. A value of 0 or
                            // one above the list size throws here and ends in the alert below.
                            SelectList = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId).ToList();
                            // Each row's User is dereferenced here. A row with a null User throws
                            // and is reported through the catch.
                            lstDate = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId
                                && DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                            initlst=_TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId
                                && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();


                            list.ItemsSource = lstDate;
                        }


                    }
                    else
                    {
                        if (currGroup.Text == App._resourceApp.GetString("All"))
                        {
                            if (pickOfType.SelectedIndex == -1 || BtnPkrType.Text == App._resourceApp.GetString("All"))
                            {
                                SelectList = _TranList.Where(d => d.CurrencyId == CurrId && d.UserId != 1 && d.UserId != 2 && d.Owner==0).ToList();
                                lstDate = _TranList.Where(d => d.CurrencyId == CurrId 
                                    && d.UserId != 1 && d.UserId != 2 && d.Owner==0 &&DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                                initlst=_TranList.Where(d => d.CurrencyId == CurrId 
                                    && d.UserId != 1 && d.UserId != 2 && d.Owner==0 &&DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();

                                list.ItemsSource = lstDate;
                            }
                            else
                            {
                                SelectList = _TranList.Where(d => d.CurrencyId == CurrId && d.TranTypeId == TypeId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0).ToList();
                                lstDate = _TranList.Where(d => d.CurrencyId == CurrId && d.TranTypeId == TypeId 
                                    && d.UserId != 1 && d.UserId != 2 && d.Owner == 0 &&
                                    DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                                initlst=_TranList.Where(d => d.CurrencyId == CurrId && d.TranTypeId == TypeId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0 &&
                                    DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();

                                list.ItemsSource = lstDate;
                            }
                        }
                        else
                        {
                            SelectList = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId && d.TranTypeId == TypeId).ToList();
                            lstDate = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId
                                && d.TranTypeId == TypeId && DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0
                                && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                            initlst=_TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId
                                && d.TranTypeId == TypeId && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();

                            list.ItemsSource = lstDate;
                        }
                    }

                    // The region filter narrows all three lists together, so the balance, the
                    // opening balance and the shown rows stay consistent. It is skipped when
                    // IsFundorTr is true or when no specific region is picked.
                    if (PickOfRegion.SelectedIndex != -1 && RegionName.Name != App._resourceApp.GetString("All") && !IsFundorTr)
                    {
                        SelectList = SelectList.Where(d => d.User.RegionId == RegionName.Id).ToList();
                        lstDate = lstDate.Where(d => d.User.RegionId == RegionName.Id).ToList();
                        initlst=initlst.Where(d => d.User.RegionId == RegionName.Id).ToList();

                        list.ItemsSource = lstDate;

                    }

                    // The sign is flipped so that the balance is credit minus debit. For example,
                    // debit 100 and credit 250 give -150, which becomes 150 and is labelled
                    // Credit.
                    decimal amnt = SelectList.Sum(item => item.Debit) - SelectList.Sum(item => item.Credit);
                    amnt = amnt * -1;
                    Amnt.Text = string.Format(App.AmtFormat, amnt);

                    // A zero balance is labelled Credit here, while a zero Diff in the footer is
                    // labelled Debit.
                    if (amnt < 0)
                    {
                        DescAmnt.Text = App._resourceApp.GetString("Debit") + " : ";
                    }
                    else
                    {
                        DescAmnt.Text = App._resourceApp.GetString("Credit") + " : ";
                    }

                    //Total Balance
                    FTotal.Text = string.Empty;
                    // The footer texts are cleared so that an empty range leaves them blank in the
                    // RepClass snapshot instead of showing the previous totals.
                    FDebit.Text = string.Empty;
                    FCredit.Text = string.Empty;
                    //Initial Balance
                    if (lstDate.Count > 0)
                    {
                        currentBal.IsVisible = true;
                        FooterTotal.IsVisible = true;

                        // The opening balance uses the same credit-minus-debit sign as the main
                        // balance, but only over rows dated before _FromDate. For example, earlier
                        // debits of 40 and credits of 10 give -30, which is shown in red.
                        decimal initBalDate =( initlst.Sum(item => item.Debit) - initlst.Sum(item => item.Credit))*-1;

                        currentBal.Text = App._resourceApp.GetString("Intbal")+string.Format(App.AmtFormat,initBalDate);

                        // Only nonzero balances change the colour, so a zero opening balance keeps
                        // whatever colour the label had before.
                        if (initBalDate > 0)    currentBal.TextColor = Color.Green;
                        if (initBalDate < 0)   currentBal.TextColor = Color.Red;

                            decimal TDebit, TCredit, Diff;
                        // The footer totals cover just the rows in the date range, so FTotal shows
                        // the movement within the period rather than the running balance shown in
                        // Amnt.
                        TDebit = lstDate.Sum(item => item.Debit);
                        TCredit = lstDate.Sum(item => item.Credit);
                        Diff = (TDebit - TCredit) * -1;

                        FTotal.Text = string.Format(App.AmtFormat, Diff);
                        FDebit.Text = string.Format(App.AmtFormat, TDebit);
                        FCredit.Text = string.Format(App.AmtFormat, TCredit);

                        if (Diff > 0)
                        {
                            // The footer label follows Diff's sign: positive values read Credit,
                            // and zero or negative values read Debit.
                            Ttype.Text = App._resourceApp.GetString("Credit");
                        }
                        else
                        {
                            Ttype.Text = App._resourceApp.GetString("Debit");
                        }
                    }
                    else
                    {
                        // With no rows in range the footer is hidden. currentBal.Text is cleared
                        // so the summary gets an empty opening balance.
                        currentBal.IsVisible = false;
                        currentBal.Text = string.Empty;
                        FooterTotal.IsVisible = false;
                    }

                    if (!string.IsNullOrEmpty(Searchbar.Text))
                    {
                        // In the search case the snapshot is built here, and the return skips the
                        // group-name rewrite below, so currGroup.Text keeps its value.
                        if (Searchbar.Text != App._resourceApp.GetString("Treasury") || Searchbar.Text != App._resourceApp.GetString("eqCapital"))
                        {
                            _RepClass = null;
                            // The snapshot holds the formatted label strings rather than the raw
                            // decimals, so it matches exactly what the screen shows, including
                            // App.AmtFormat formatting.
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
                            return;
                        }
                    }

                    // The group label is overwritten only after every filter above has read it.
                    // The next call will then compare this name, not the earlier text, against
                    // "All".
                    currGroup.Text = UsrGrp[userGroup - 1].Name;

                    _RepClass = null;
                    // A new RepClass replaces the old one on each successful pass, so it always
                    // reflects the latest date, type, group and currency choices.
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
        catch (Exception h)
            {

                // The alert is not awaited, so the handler returns at once. Labels and the list
                // source may be left partly updated from the point where the exception occurred.
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), h.Message, App._resourceApp.GetString("ok"));

            }

        }

    }
}
