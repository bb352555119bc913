/*
 * Rebuilds the transaction report whenever a new end date is picked, and lets two buttons open
 * their pickers. The date handler filters the shared _TranList in three ways. It filters by the
 * selected user when the search bar has text, by every user when the group label reads "All", or
 * by one user group otherwise, each time also by currency and optionally by transaction type and
 * region. From the filtered rows it fills the list, the overall balance, the opening balance and
 * the period totals. It then stores the displayed strings in a new _RepClass snapshot. The handler
 * reads _FromDate, which must already hold the start date, and leaves its results in the fields
 * _ToDate, lstDate, initlst and _RepClass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SmartAccount.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Plugin.Messaging;

namespace SmartAccount
{
    public partial class Report : ContentPage
    {
        /// <summary>
        /// Both date bounds compare only the .Date part, so times of day are ignored and the range
        /// is inclusive at both ends; a row dated on _ToDate at 23:59 is still counted.
        /// </summary>
        private void _DateTo_DateSelected(object sender, DateChangedEventArgs e)
        {
            // The new end date is stored before any filtering, so the queries below use it even if
            // an exception later stops the handler.
            _ToDate = e.NewDate;
            List<Transaction> lstUser = null;
            // lstDate and initlst are cleared first, so when _TranList is null they stay null and
            // no old results remain in them.
            lstDate = null;
            initlst = null;
            try
            {
                if (_TranList != null)
                {
                    // Search text selects the single-user branch, which filters on userSelected.Id
                    // instead of a group.
                    if (!string.IsNullOrEmpty(Searchbar.Text))
                    {
                        if (pickOfType.SelectedIndex == -1 || BtnPkrType.Text == App._resourceApp.GetString("All"))
                        {
                            // lstUser has no date filter, so the balance shown in Amnt covers
                            // every matching row of all time; lstDate is the chosen period and
                            // initlst is everything before _FromDate.
                            lstUser = _TranList.Where(d => d.UserId == userSelected.Id && d.CurrencyId == CurrId).ToList();
                            lstDate = _TranList.Where(d => d.UserId == userSelected.Id && d.CurrencyId == CurrId &&
                             DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 &&
                                  DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();

                            initlst = _TranList.Where(d => d.UserId == userSelected.Id && d.CurrencyId == CurrId &&
                               DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();

                            list.ItemsSource = lstDate;
                        }
                        else
                        {
                            // Same three lists as above, narrowed to the transaction type TypeId.
                            lstUser = _TranList.Where(a => a.UserId == userSelected.Id && a.CurrencyId == CurrId && a.TranTypeId == TypeId).ToList();
                            lstDate = _TranList.Where(d => d.UserId == userSelected.Id && d.CurrencyId == CurrId && d.TranTypeId == TypeId
                                && DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 &&
                                 DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                            initlst = _TranList.Where(d => d.UserId == userSelected.Id && d.CurrencyId == CurrId && d.TranTypeId == TypeId
                                && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                            list.ItemsSource = lstDate;
                        }

                    }
                    else
                    {
                        if (pickOfType.SelectedIndex == -1 || BtnPkrType.Text == App._resourceApp.GetString("All"))
                        {
                            if (currGroup.Text == App._resourceApp.GetString("All"))
                            {
                                if (pickOfType.SelectedIndex == -1 || BtnPkrType.Text == App._resourceApp.GetString("All"))
                                {
                                    // The every-user branch leaves out rows of user ids 1 and 2
                                    // and rows whose Owner is not 0.
                                    lstUser = _TranList.Where(d => d.CurrencyId == CurrId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0).ToList();
                                    lstDate = _TranList.Where(d => d.CurrencyId == CurrId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0
                                     && DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                                    initlst = _TranList.Where(d => d.CurrencyId == CurrId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0
                                     && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                                    list.ItemsSource = lstDate;
                                }
                                else
                                {
                                    // This variant adds the type filter TypeId to the every-user
                                    // lists.
                                    lstUser = _TranList.Where(d => d.CurrencyId == CurrId && d.TranTypeId == TypeId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0).ToList();
                                    lstDate = _TranList.Where(d => d.CurrencyId == CurrId && d.TranTypeId == TypeId &&
                                    d.UserId != 1 && d.UserId != 2 && d.Owner == 0 && DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 &&
                                     DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();

                                    initlst = _TranList.Where(d => d.CurrencyId == CurrId && d.TranTypeId == TypeId &&
                                    d.UserId != 1 && d.UserId != 2 && d.Owner == 0 && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                                    list.ItemsSource = lstDate;
                                }
                            }
                            else
                            {
                                // userGroup is a one-based position in UsrGrp, so userGroup 3
                                // reads UsrGrp[2]; a value of 0 or past the end throws, and the
                                // catch below shows that as an alert. A row whose User is null
                                // also throws here.
                                lstUser = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId).ToList();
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
                            if (currGroup.Text == App._resourceApp.GetString("All"))
                            {
                                // Reached with a type chosen and the group set to "All"; the
                                // condition repeats the outer test, so the type-filtered lists
                                // below are built.
                                if (pickOfType.SelectedIndex == -1 || BtnPkrType.Text == App._resourceApp.GetString("All"))
                                {
                                    lstUser = _TranList.Where(d => d.CurrencyId == CurrId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0).ToList();
                                    lstDate = _TranList.Where(d => d.CurrencyId == CurrId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0
                                     && DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 &&
                                     DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                                    initlst = _TranList.Where(d => d.CurrencyId == CurrId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0
                                     && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();

                                    list.ItemsSource = lstDate;
                                }
                                else
                                {
                                    lstUser = _TranList.Where(d => d.CurrencyId == CurrId && d.TranTypeId == TypeId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0).ToList();
                                    lstDate = _TranList.Where(d => d.CurrencyId == CurrId && d.TranTypeId == TypeId &&
                                    d.UserId != 1 && d.UserId != 2 && d.Owner == 0 && DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 &&
                                     DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                                    initlst = _TranList.Where(d => d.CurrencyId == CurrId && d.TranTypeId == TypeId &&
                                    d.UserId != 1 && d.UserId != 2 && d.Owner == 0 && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();
                                    list.ItemsSource = lstDate;
                                }

                            }
                            else
                            {
                                // Group branch with a type: rows must match the group at
                                // userGroup, the currency and TypeId.
                                lstUser = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId && d.TranTypeId == TypeId).ToList();
                                lstDate = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId && d.TranTypeId == TypeId &&
                                 DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 &&
                                     DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();

                                initlst = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId &&
                                d.TranTypeId == TypeId && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();

                                list.ItemsSource = lstDate;
                            }
                        }
                    }

                    // The region filter narrows all three lists that were already built, not
                    // _TranList, and is skipped while IsFundorTr is set or the region is "All".
                    if (PickOfRegion.SelectedIndex != -1 && RegionName.Name != App._resourceApp.GetString("All") && !IsFundorTr)
                    {
                        lstUser = lstUser.Where(d => d.User.RegionId == RegionName.Id).ToList();
                        lstDate = lstDate.Where(d => d.User.RegionId == RegionName.Id).ToList();
                        initlst = initlst.Where(d => d.User.RegionId == RegionName.Id).ToList();

                        list.ItemsSource = lstDate;
                    }
                    // The balance is credits minus debits; with debits 150 and credits 100 it is
                    // -(150 - 100) = -50, which is negative, so the label reads "Debit".
                    decimal _InitialTotalBal = -1 * (lstUser.Sum(item => item.Debit) - lstUser.Sum(item => item.Credit));
                    Amnt.Text = string.Format(App.AmtFormat, _InitialTotalBal);
                    if (_InitialTotalBal < 0)
                    {
                        DescAmnt.Text = App._resourceApp.GetString("Debit") + " : ";
                    }
                    else
                    {
                        DescAmnt.Text = App._resourceApp.GetString("Credit") + " : ";
                    }

                    // The footer labels are blanked first, so an empty period leaves them empty
                    // instead of showing the totals of the previous selection.
                    FTotal.Text = string.Empty;
                    FDebit.Text = string.Empty;
                    FCredit.Text = string.Empty;
                    currentBal.Text = string.Empty;

                    // Totals and the opening balance are only shown when the period holds at least
                    // one row; otherwise both sections are hidden.
                    if (lstDate.Count > 0)
                    {
                        currentBal.IsVisible = true;
                        FooterTotal.IsVisible = true;
                        decimal FDebitTotal;
                        decimal FCreditTotal;
                        decimal FDifferTotal;



                        FDebitTotal = lstDate.Sum(item => item.Debit);
                        FCreditTotal = lstDate.Sum(item => item.Credit);
                        // The period difference uses the same sign rule as the overall balance:
                        // debits 80 and credits 200 give 120.
                        FDifferTotal = -1 * (FDebitTotal - FCreditTotal);
                        // The opening balance is computed from initlst, the rows dated before
                        // _FromDate, so it is the running balance carried into the period.
                        decimal IntialTotalBalance = -1 * (initlst.Sum(item => item.Debit) - initlst.Sum(item => item.Credit));
                        currentBal.Text = App._resourceApp.GetString("Intbal") + string.Format(App.AmtFormat, IntialTotalBalance);

                        // A zero opening balance matches neither test and keeps whatever text
                        // colour the label already had.
                        if (IntialTotalBalance > 0)
                            currentBal.TextColor = Color.Green;

                        if (IntialTotalBalance < 0)
                            currentBal.TextColor = Color.Red;

                        // All amounts are formatted with App.AmtFormat, and these strings are what
                        // the snapshot below stores.
                        FTotal.Text = string.Format(App.AmtFormat, FDifferTotal);
                        FDebit.Text = string.Format(App.AmtFormat, FDebitTotal);
                        FCredit.Text = string.Format(App.AmtFormat, FCreditTotal);
                    }
                    else
                    {
                        currentBal.IsVisible = false;
                        FooterTotal.IsVisible = false;
                    }

                    if (!string.IsNullOrEmpty(Searchbar.Text))
                    {
                        if ((Searchbar.Text != App._resourceApp.GetString("Treasury") || Searchbar.Text != App._resourceApp.GetString("eqCapital")))
                        {
                            _RepClass = null;
                            // The report snapshot stores the display strings rather than the
                            // decimals, so it must be built after all labels are set. When the
                            // period is empty, _initbal is blank.
                            _RepClass = new SmartAccount.Models.RepClass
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
                    else
                    {
                        // The group label is overwritten with the group at userGroup unless "All"
                        // is selected, and the same index rule as above applies.
                        if (currGroup.Text != App._resourceApp.GetString("All"))
                            currGroup.Text = UsrGrp[userGroup - 1].Name;
                        // The snapshot is replaced on every successful run, so it always reflects
                        // the latest filters and labels.
                        _RepClass = null;
                        _RepClass = new SmartAccount.Models.RepClass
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
            }
            catch (Exception exp)
            {
                // Any exception in the filtering is reported only as an alert with its message.
                // DisplayAlert is not awaited, so the handler returns without waiting for the user
                // to dismiss it.
                string _errMes = exp.Message;
                App.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), _errMes, App._resourceApp.GetString("ok"));
            }

        }
        /// <summary>
        /// The currency button opens its picker by giving pickOfCUR focus.
        /// </summary>
        private void BtnPkrCUR_Clicked(object sender, EventArgs e)
        {
            pickOfCUR.Focus();
        }
        /// <summary>
        /// The type button opens pickOfType by focusing it; the picker's selection is read later
        /// through SelectedIndex and BtnPkrType.Text.
        /// </summary>
        private void BtnPkrType_Clicked(object sender, EventArgs e)
        {
            pickOfType.Focus();
        }
    }
}
