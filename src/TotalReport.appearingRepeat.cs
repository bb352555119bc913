/*
 * When State is set, the page clears it, then loads accounts and currencies, resolves the default
 * currency, and fills the currency, region and group pickers. It then keeps the accounts of the
 * current user group and currency, lists them by descending balance, and shows their total
 * labelled as debit or credit. Any exception deletes transactions whose UserId is 0 and shows the
 * message, and the finally block hides the busy indicator on every path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartAccount.Models;
using SmartAccount.Setting;
using iTextSharp.text;
using iTextSharp.text.pdf;
using SmartAccount.ViewModel;
using Xamarin.Essentials;

namespace SmartAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TotalReport : ContentPage
    {
        /// <summary>
        /// One-based index into UsrGrp, so it must be at least 1: a value of 2 reads UsrGrp[1].
        /// </summary>
        int userGroup;


        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                ((Main)App.Current.MainPage).IsGestureEnabled = false;

                if (State == true)
                {
                    // Cleared before the first await, so an OnAppearing that runs while this load
                    // is pending finds State false and skips the load.
                    State = false;

                    currGroup.Text=UsrGrp[userGroup - 1].Name;

                    List<Account> _Acc = await AccList;
                    if(_Acc!=null)
                    {
                        if (_Acc.Count != 0)
                        {
                            _AccList = await new SARepository<Transaction>(App.Database).GetLastDate(_Acc);


                            _CurrList = await this.CurrList;

                            // With no saved default, the first loaded currency becomes the
                            // default; an empty list throws here and is handled by the catch.
                            if (string.IsNullOrEmpty(Settings.DefCurrency))
                            {
                                Settings.DefCurrency = _CurrList[0].CurName;
                                BtnPkrCUR.Text = Settings.DefCurrency;

                            }

                            if (_AccList != null && _CurrList != null)
                            {

                                // Falls back to the first currency when the saved name is not in
                                // the list.
                                var curr = _CurrList.Where(a => a.CurName == Settings.DefCurrency).FirstOrDefault() ?? _CurrList.FirstOrDefault();

                                CurrId = curr.Id;


                                CurrType.Text = curr.Desc;


                                pickOfCUR.ItemsSource = _CurrList;
                                RegionList = await region;

                                if (RegionList != null)
                                {
                                    if (RegionList.Count > 0)
                                    {
                                        // The "All" entry is appended only when regions exist, so
                                        // it always sits last.
                                        RegionList.Add(new Region() { Name = App._resourceApp.GetString("All") });
                                        PickOfRegion.ItemsSource = RegionList;
                                    }
                                }
                                // Appended at the end, so the group name read earlier through
                                // userGroup - 1 still points at the same entry.
                                UsrGrp.Add(new UserGroup() { Name = App._resourceApp.GetString("All") });

                                // Example: with group Id 3 and CurrId 1, only accounts whose user
                                // is in group 3 and whose currency is 1 remain.
                                lst = _AccList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId).ToList();

                                list.ItemsSource = lst.OrderByDescending(a => a.AccBalance);

                                var total = lst.Sum(item => item.AccBalance);
                                Amnt.Text = string.Format(App.AmtFormat, total);
                                // A total of -150 is labelled Debit; zero or any positive total is
                                // labelled Credit.
                                if (total < 0)
                                {
                                    DescAmnt.Text = App._resourceApp.GetString("Debit") + " : ";
                                }
                                else
                                {
                                    DescAmnt.Text = App._resourceApp.GetString("Credit") + " : ";
                                }
                                // Captures the texts now on screen for the report.
                                _RepClass = new RepClass()
                                {
                                    CurrGroup = currGroup.Text,
                                    currency = CurrType.Text,
                                    _searchName = Searchbar.Text,
                                    _currentBal = Amnt.Text


                                };

                                // The busy indicator is hidden here, and again whenever loading
                                // ends by any other path.
                                _isBusy.IsRunning = false;
                                _isBusy.IsVisible = false;



                            }

                        }
                    }
                   

                }
            }
            catch (Exception ex)
            {
              // Removes transactions whose UserId is 0 before showing the error.
              await  new SARepository<Transaction>(App.Database).DelEntyAsync(a => a.UserId == 0);
                await App.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message,App._resourceApp.GetString("ok")); 
                base.OnAppearing();
            }
            finally
            {
                // Runs on success, on failure and when State was false.
                _isBusy.IsRunning = false;
                _isBusy.IsVisible = false;
            }
        }





    }
}
