/*
 * When the page appears with State set, this loads prepared transaction, currency, type and region
 * lists, fills the pickers with an added "All" entry and shows balances for the current user group
 * and default currency. Without a selected user, it computes three sets of figures: a balance over
 * all dates, an opening balance before the from date, and debit and credit totals inside the date
 * range. These values go to labels and are copied as text into a RepClass. With a selected user,
 * it only puts the user's name in the search bar. On any exception it hides the busy indicator,
 * calls DelEntyAsync with a UserId == 0 filter on the Account and Transaction repositories, and
 * shows the error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SmartAccount.Models;
using Xamarin.Forms;

namespace SmartAccount
{
	public partial class Report : ContentPage
    {
       

        /// <summary>
        /// This is async void, so nothing outside can observe its exceptions; the catch block below
        /// handles every failure itself.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                ((Main)Xamarin.Forms.Application.Current.MainPage).IsGestureEnabled = false;
                if (State)
                {
                    // State is cleared before the first await, so an appearance that starts while
                    // this call is suspended skips the block. Without that, the "All" entries
                    // added below would be appended again.
                    State = false;
                    // userGroup is 1-based: a value of 1 reads UsrGrp[0].
                    currGroup.Text = UsrGrp[userGroup - 1].Name;
                    List<Models.Transaction> _TList = await TranList;
                    _CurrList = await CurrList;
                    _TranType = await TypeList;

                    if (_TList != null && _CurrList != null && _TranType != null)
                    {
                        if (string.IsNullOrEmpty(Setting.Settings.DefCurrency))
                        {
                            // With no stored default, the first currency becomes the default, so
                            // _CurrList must hold at least one entry.
                            Setting.Settings.DefCurrency = _CurrList[0].CurName;
                            BtnPkrCUR.Text = Setting.Settings.DefCurrency;
                        }

                        _TranList = _TList.OrderBy(a => a.TranDate);
                        // If the stored default matches no currency, FirstOrDefault returns null,
                        // the next line throws, and control goes to the catch block.
                        var CurrList = _CurrList.Where(a => a.CurName == Setting.Settings.DefCurrency).FirstOrDefault();
                        CurrId = CurrList.Id;
                        CurrType.Text = CurrList.Desc;
                        pickOfCUR.ItemsSource = _CurrList;
                        RegionList = (await region);
                        if (RegionList != null && RegionList.Count > 0)
                        {
                            // "All" is appended only when at least one region was loaded.
                            RegionList.Add(new Models.Region { Name = App._resourceApp.GetString("All") });
                            PickOfRegion.ItemsSource = RegionList;
                        }
                        // "All" goes at the end, so UsrGrp[userGroup - 1] still finds the selected
                        // group in the queries below.
                        UsrGrp.Add(new Models.UserGroup { Name = App._resourceApp.GetString("All") });
                        _TranType.Add(new TranType { Tran_Type = App._resourceApp.GetString("All") });
                        pickOfType.ItemsSource = _TranType;

                        if (userSelected != null)
                        {
                            Searchbar.Text = userSelected.Name;
                            _isBusy.IsRunning = false;
                            _isBusy.IsVisible = false;
                        }
                        else
                        {
                            // Uses every date, for the overall balance shown in Amnt.
                            var lst = _TranList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId).ToList();
                            // Date parts only, with both ends inclusive, so transactions on
                            // _FromDate and on _ToDate are both counted.
                            lstDate = _TranList
                                .Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId && DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0).ToList();
                            // Strictly before _FromDate; these rows make up the opening balance.
                            initlst = _TranList
                              .Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId && DateTime.Compare(d.TranDate.Date, _FromDate.Date) < 0).ToList();

                            // Credits minus debits. For example, debits 300 and credits 500 give
                            // (300 - 500) * -1 = 200, which is labelled Credit; a zero balance is
                            // also labelled Credit.
                            decimal Tbal = (lst.Sum(item => item.Debit) - lst.Sum(item => item.Credit)) * Convert.ToDecimal(-1);
                            Amnt.Text = string.Format(App.AmtFormat, Tbal);

                            if (Tbal < 0)
                            {
                                DescAmnt.Text = (App._resourceApp.GetString("Debit")) + " : ";
                            }
                            else
                            {
                                DescAmnt.Text = (App._resourceApp.GetString("Credit")) + " : ";
                            }
                            FDebit.Text = string.Empty;
                            FTotal.Text = string.Empty;
                            FCredit.Text = string.Empty;


                            // With no rows in the range, the footer labels stay empty and the list
                            // and currentBal are not updated.
                            if (lstDate.Count > 0)
                            {
                                list.ItemsSource = lstDate;
                                currentBal.IsVisible = true;
                                FooterTotal.IsVisible = true;

                                var xx = lstDate.Sum(item => item.Debit);
                                var xxx = lstDate.Sum(item => item.Credit);

                                var initamt = (initlst.Sum(item => item.Debit) - initlst.Sum(item => item.Credit)) * Convert.ToDecimal(-1);

                                currentBal.Text = App._resourceApp.GetString("Intbal") + string.Format(App.AmtFormat, initamt);
                                // An opening balance of exactly zero leaves the label's colour
                                // unchanged.
                                if (initamt > 0)
                                {
                                    currentBal.TextColor = Color.Green;
                                }

                                if (initamt < 0)
                                {
                                    currentBal.TextColor = Color.Red;
                                }


                                // The sign follows the same rule as Tbal, but here zero is
                                // labelled Debit, because only total > 0 selects Credit.
                                var total = (xx - xxx) * Convert.ToDecimal(-1);

                                FTotal.Text = string.Format(App.AmtFormat, total);
                                FDebit.Text = string.Format(App.AmtFormat, xx);
                                FCredit.Text = string.Format(App.AmtFormat, xxx);
                                if (total > 0)
                                    Ttype.Text = App._resourceApp.GetString("Credit");
                                else Ttype.Text = App._resourceApp.GetString("Debit");

                            }

                            _RepClass = null;
                            // Copies the formatted label texts rather than the decimal values, so
                            // the snapshot matches what is on screen.
                            _RepClass = new RepClass
                            {
                                CurrGroup = currGroup.Text,
                                TrType = BtnPkrType.Text,
                                currency = CurrType.Text,
                                _fromDate = _FromDate,
                                _toDate = _ToDate,
                                _searchName =Searchbar.Text,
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
                    _TList = null;

                }


            }
            catch (Exception ex)
            {
                _isBusy.IsRunning = false;
                _isBusy.IsVisible = false;
                // The busy indicator is hidden first, so it does not stay visible if these deletes
                // or the alert are still pending.
                await new SARepository<Account>(App.Database).DelEntyAsync(a => (a.UserId == 0));
                await new SARepository<Models.Transaction>(App.Database).DelEntyAsync(a => (a.UserId == 0));
              await  Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
                // Calls the base OnAppearing a second time, after the one at the start of the
                // method.
                base.OnAppearing();
            }

        }

    }
}
