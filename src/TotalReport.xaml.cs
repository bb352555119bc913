/*
 * Code-behind for a page that lists account balances one user group at a time in a chosen currency
 * and shows their total as a debit or credit. The constructor wires tap handlers and starts
 * database loads. The forward, back and region handlers each rebuild `lst` by filtering `_AccList`
 * on group, currency and region, then show it, total it and store a `RepClass` snapshot of the
 * labels. The sort handlers reorder whatever `lst` holds, and the search handler supplies the user
 * the region handler filters on when the search box has text.
 */
#pragma warning disable CS0108 // Member hides inherited member; missing new keyword
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SmartAccount
{
    using SmartAccount.Models;

    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("TotalReport.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class TotalReport : ContentPage
    {
        RepClass _RepClass;
        DateTime _TranDate;
        List<Currency> _CurrList;
        bool _bool;
        /// <summary>
        /// `sortB` and `sortN` hold the direction of the next tap: false, the starting value, gives
        /// ascending, and each tap flips it.
        /// </summary>
        bool sortB;
        bool sortN;
        //Currently displayed group
        int userGroup;
        //Array of user Groups;
        List<UserGroup> UsrGrp;
        //Flag on the current state;
        bool State;
        /// <summary>
        /// `Max` is set when Forward runs past the last group and `Min` when Back runs below the
        /// first. Each blocks only its own direction until the opposite button clears it.
        /// </summary>
        bool Max;
        bool Min;
        /// <summary>
        /// These tasks are started in the constructor but not awaited there; other handlers read
        /// their results later.
        /// </summary>
        Task<List<Account>> AccList;
        Task<List<Currency>> CurrList;
        List<AccountDetails> _AccList;
        /// <summary>
        /// `lst` is the list the current filters produced. The sort handlers and the balance total
        /// both work on it, so every handler that changes the filters rebuilds it first.
        /// </summary>
        List<AccountDetails> lst;
        List<Region> RegionList;
        Task<List<Region>> region;
        int CurrId;
        User userSelected;
        public Region RegionName { set; get; } = new Region();
        iTextSharp.text.BaseColor myColor = iTextSharp.text.html.WebColors.GetRgbColor("#f2f2f2");
        iTextSharp.text.BaseColor myColor1 = iTextSharp.text.html.WebColors.GetRgbColor("#b6b6b6");
        public TotalReport()
        {
            InitializeComponent();
            _isBusy.IsRunning = true;
            _isBusy.IsVisible = true;
            var iss = SmartAccount.Sender.Sender.GetScaledFontSize();
            BtnPkrCUR.FontSize = iss;
            Searchbar.FontSize = iss;
            currGroup.FontSize = iss;
            lbl1.FontSize= iss;
            lbl2.FontSize = iss;
            lbl3.FontSize = iss;
            _bool = true;
            SmartAccount.Setting.Settings.Check = "NO";
            _TranDate = DateTime.Now;
            State = true;
            if (String.IsNullOrEmpty(SmartAccount.Setting.Settings.DefACC))
            {
                // `userGroup` is a 1-based position in `UsrGrp`, read as `UsrGrp[userGroup - 1]`.
                userGroup = 1;
            }
            else
            {
                // `DefACC` must hold a whole number, because `int.Parse` runs outside the try
                // block. For example, "0" gives `userGroup` 1, which selects `UsrGrp[0]`.
                userGroup = int.Parse(SmartAccount.Setting.Settings.DefACC) + 1;
            }

            Min = false;
            Max = false;
            BtnPkrCUR.Text=SmartAccount.Setting.Settings.DefCurrency;
            list.SeparatorColor = Color.Green;
            var iconclick111 = new TapGestureRecognizer();
            MBack.GestureRecognizers.Add(iconclick111);
            iconclick111.Tapped += MBack_Clicked;
            try
            {
                var res1 = new SARepository<UserGroup>(App.Database).GetAllAsync();
                var iconclick = new TapGestureRecognizer();
                forward.GestureRecognizers.Add(iconclick);
                iconclick.Tapped += Forward_Clicked;
                var iconclick1 = new TapGestureRecognizer();
                back.GestureRecognizers.Add(iconclick1);
                iconclick1.Tapped += Back_Clicked;
                AccList = new SARepository<Account>(App.Database).GetAllWhereChildAsync(a => a.UserId!=0);
                CurrList = new SARepository<Currency>(App.Database).GetAllAsync();
                region = new SARepository<Region>(App.Database).GetAllAsync();
                var pdfclicked = new TapGestureRecognizer();
                _pdf.GestureRecognizers.Add(pdfclicked);
                pdfclicked.Tapped += Pdf_Clicked;
                // `.Result` blocks until the user-group query finishes. A failed query surfaces
                // here as an exception and lands in the catch below.
                UsrGrp = res1.Result;
                var iconclick12 = new TapGestureRecognizer();
                Question.GestureRecognizers.Add(iconclick12);
                iconclick12.Tapped += Question_Clicked;
                var iconclick11 = new TapGestureRecognizer();
                Bsort.GestureRecognizers.Add(iconclick11);
                iconclick11.Tapped += Bsort_Tabbed;
                var iconclick112 = new TapGestureRecognizer();
                Nsort.GestureRecognizers.Add(iconclick112);
                iconclick112.Tapped += Nsort_Tabbed;


            }
            catch (Exception ex)
            {
                _isBusy.IsRunning = false;
                _isBusy.IsVisible = false;
                Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));

            }
       
       
        }

        private void Bsort_Tabbed(object sender, EventArgs e)
        {
            // With nothing listed there is nothing to sort, and `sortB` keeps its value.
            if (lst == null || lst.Count == 0)
            {
                return;
            }

            if(sortB == true)
            {
                var res = lst.OrderByDescending(a => a.AccBalance).ToList();
                list.ItemsSource = res;
                // The sorted copy is stored back into `lst`, so a later name sort or region step
                // starts from this order.
                lst = res;
                sortB=false;
                return;
            }
            var res1 = lst.OrderBy(a => a.AccBalance).ToList();
            list.ItemsSource = res1;
            lst = res1;
            sortB = true;
        }

        private void Nsort_Tabbed(object sender, EventArgs e)
        {
            if (lst == null || lst.Count == 0)
            {
                return;
            }

            if (sortN == true)
            {
                // This reads `User.Name` on every item, so each item needs a `User`.
                var res = lst.OrderByDescending(a => a.User.Name).ToList();
                list.ItemsSource = res;
                lst = res;
                sortN = false;
                return;
            }
            var res1 = lst.OrderBy(a => a.User.Name).ToList();
            list.ItemsSource = res1;
            lst = res1;
            sortN = true;
        }
        void MBack_Clicked(object sender, EventArgs e)//مرسوم شعار العودة
        {
            Navigation.PopAsync();
        }

        //Disable 
        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press. The constructor sets `Check` to
            // "NO", so back works until other code changes it to "OK".
            if (SmartAccount.Setting.Settings.Check == "OK")
            {
                return true;
            }
            return false;
        }
        void _DateFrom_DateSelected(System.Object sender, Xamarin.Forms.DateChangedEventArgs e)
        {
            _TranDate = e.NewDate;
        }
        void BtnPkrCUR_Clicked(System.Object sender, System.EventArgs e)
        {
            // Focusing the picker opens its selection list; the button only acts as a visible
            // trigger.
            pickOfCUR.Focus();
        }
        void SearchSucceed(object sender, EventArgs e)
        {

            // The sender must be a `Search` and its selection a `User`, or these casts throw.
            // `userSelected` is what the region handler later filters on.
            Search search = (Search)sender;
            userSelected = (User)search.UserSelected;

            Searchbar.Text = userSelected.Name;

        }
        void Forward_Clicked(System.Object sender, System.EventArgs e)
        {


            try
            {
                if (Max == false)
                {
                    _bool = true;
                    // Switching groups clears the search text, which also turns off the per-user
                    // branch in the region handler.
                    Searchbar.Text = string.Empty;


                    Min = false;
                    userGroup++;
                    // Example with three groups: at `userGroup` 3 a tap makes it 4, which fails
                    // this check. The else branch then sets `Max` and restores 3.
                    if (userGroup > 0 && userGroup <= UsrGrp.Count)
                    {
                        lst = null;
                        currGroup.Text = UsrGrp[userGroup - 1].Name;
                        // The group is matched by its localized display name. The "All" group
                        // excludes user ids 1 and 2 and any account whose `Owner` is not 0,
                        // instead of matching on group id.
                        if (currGroup.Text == App._resourceApp.GetString("All"))
                        {
                            // `_AccList` must already be filled before any navigation handler
                            // runs, since each one filters it directly.
                            lst = _AccList.Where(d => d.CurrencyId == CurrId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0).ToList();
                            // Only the displayed sequence is ordered by balance; `lst` itself
                            // keeps `_AccList` order.
                            list.ItemsSource = lst.OrderByDescending(a => a.AccBalance);

                        }
                        else
                        {

                            lst = _AccList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId).ToList();
                            list.ItemsSource = lst.OrderByDescending(a => a.AccBalance);

                        }
                        // The region filter applies only when a region is picked, it is not the
                        // localized "All" entry and `IsFundorTr` is false. The list then shows
                        // `lst` in its filtered order, not sorted by balance.
                        if (PickOfRegion.SelectedIndex != -1)
                        {
                            if (RegionName.Name != App._resourceApp.GetString("All"))
                            {
                                if (!IsFundorTr)
                                {
                                    lst = lst.Where(d => d.User.RegionId == RegionName.Id).ToList();
                                    list.ItemsSource = lst;
                                }
                            }
                        }

                        // An empty list sums to 0, which shows as Credit. Balances of 100 and -250
                        // give -150, which shows as Debit.
                        decimal _amnt = lst.Sum(item => item.AccBalance);
                        Amnt.Text = String.Format(App.AmtFormat, _amnt);
                        if (_amnt < 0)
                        {
                            DescAmnt.Text = App._resourceApp.GetString("Debit") + " : ";
                        }
                        else
                        {
                            DescAmnt.Text = App._resourceApp.GetString("Credit") + " : ";
                        }
                        // The snapshot copies the label texts as they stand now, so it has to be
                        // built after `Amnt` and `currGroup` are updated.
                        _RepClass = new RepClass
                        {
                            CurrGroup = currGroup.Text,
                            currency = CurrType.Text,
                            _searchName = Searchbar.Text,
                            _currentBal = Amnt.Text
                        };


                    }
                    else
                    {
                        Max = true;


                        userGroup--;








                    }
                }
            }
            catch (Exception ex)
            {
                DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }


        }
        void Back_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                // Back repeats Forward's filtering steps in the other direction; only the bound
                // check and which flag gets set differ.
                if (Min == false)
                {
                    _bool = true;
                    Searchbar.Text = string.Empty;

                    Max = false;
                    userGroup--;
                    // Only the lower bound is checked here, because Forward never leaves
                    // `userGroup` above `UsrGrp.Count`. Example: at 1 a tap makes it 0, so `Min`
                    // is set and the value goes back to 1.
                    if (userGroup > 0)
                    {
                        lst = null;
                        currGroup.Text = UsrGrp[userGroup - 1].Name;
                        if (currGroup.Text == App._resourceApp.GetString("All"))
                        {
                            lst = _AccList.Where(d => d.CurrencyId == CurrId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0).ToList();
                            list.ItemsSource = lst.OrderByDescending(a => a.AccBalance);

                        }
                        else
                        {

                            lst = _AccList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId).ToList();

                            list.ItemsSource = lst.OrderByDescending(a => a.AccBalance);

                        }
                        if (PickOfRegion.SelectedIndex != -1)
                        {
                            if (RegionName.Name != App._resourceApp.GetString("All"))
                            {
                                if (!IsFundorTr)
                                {

                                    lst = lst.Where(d => d.User.RegionId == RegionName.Id).ToList();
                                    list.ItemsSource = lst;
                                }
                            }
                        }
                        decimal _amnt = lst.Sum(item => item.AccBalance);
                        Amnt.Text = String.Format(App.AmtFormat, _amnt);

                        if (_amnt < 0)
                        {
                            DescAmnt.Text = App._resourceApp.GetString("Debit") + " : ";
                        }
                        else
                        {
                            DescAmnt.Text = App._resourceApp.GetString("Credit") + " : ";
                        }
                        _RepClass = new RepClass
                        {
                            CurrGroup = currGroup.Text,
                            currency = CurrType.Text,
                            _searchName = Searchbar.Text,
                            _currentBal = Amnt.Text
                        };


                    }
                    else
                    {
                        Min = true;
                        userGroup++;
                    }
                }
            }
            catch (Exception ex)
            {
                DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }
        void PickRegion_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            try
            {
                // Every branch below reassigns `lst`, so clearing it first does not leave an empty
                // list behind.
                lst = null;

                // While the search box has text, the list narrows to the one user chosen through
                // the search page. That user's accounts in the current currency are shown
                // regardless of group, so `userSelected` must already be set.
                if (!string.IsNullOrEmpty(Searchbar.Text))
                {
                    lst = _AccList.Where(a => a.UserId == userSelected.Id && a.CurrencyId == CurrId).ToList();
                    list.ItemsSource = lst.OrderByDescending(a => a.AccBalance);

                }
                else if (currGroup.Text == App._resourceApp.GetString("All"))
                {
                    lst = _AccList.Where(d => d.CurrencyId == CurrId && d.UserId != 1 && d.UserId != 2 && d.Owner == 0).ToList();
                    list.ItemsSource = lst.OrderByDescending(a => a.AccBalance);

                }
                else
                {

                    // With `Searchbar` empty and a group other than "All", `userGroup` must point
                    // inside `UsrGrp`, which the forward and back bounds ensure.
                    lst = _AccList.Where(d => d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId).ToList();

                    list.ItemsSource = lst.OrderByDescending(a => a.AccBalance);

                }


                // This is the same region step as in Forward and Back, applied on top of whichever
                // branch filled `lst` above.
                if (PickOfRegion.SelectedIndex != -1)
                {
                    if (RegionName.Name != App._resourceApp.GetString("All"))
                    {
                        if (!IsFundorTr)
                        {
                            lst = lst.Where(d => d.User.RegionId == RegionName.Id).ToList();
                            list.ItemsSource = lst;
                        }
                    }
                }

                // The total and the Debit or Credit label follow the same rule as the navigation
                // handlers, so the figure always matches the rows now listed.
                decimal _amnt = lst.Sum(item => item.AccBalance);
                Amnt.Text = String.Format(App.AmtFormat, _amnt);
                if (_amnt < 0)
                {
                    DescAmnt.Text = App._resourceApp.GetString("Debit") + " : ";
                }
                else
                {
                    DescAmnt.Text = App._resourceApp.GetString("Credit") + " : ";
                }
                // The snapshot is refreshed here as well, so it reflects the region choice along
                // with the group, currency, search text and total.
                _RepClass = new RepClass
                {
                    CurrGroup = currGroup.Text,
                    currency = CurrType.Text,
                    _searchName = Searchbar.Text,
                    _currentBal = Amnt.Text
                };





            }
            catch (Exception ex)
            {
                // Any failure while filtering is reported in an alert, and the labels keep their
                // previous values.
                Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));

            }
        }
    }
}
