using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SmartAccount.Models;
using Xamarin.Forms;

namespace SmartAccount
{
    /// <summary>
    /// The detailed report's state and constructor: the transactions to report on, and the
    /// account to show alone when one is given.
    /// </summary>
    public partial class Report : ContentPage
    {
        Task<List<Transaction>> TranList;
        Task<List<Currency>> CurrList;
        Task<List<TranType>> TypeList;
        Task<List<Models.Region>> region;
        List<Models.Region> RegionList;
        public Models.Region RegionName { get; set; }
        //Array of user Groups; userGroup is the 1-based position of the one shown
        List<UserGroup> UsrGrp;
        int userGroup;
        IEnumerable<Transaction> _TranList;
        List<Currency> _CurrList;
        List<TranType> _TranType;
        int CurrId;
        int TypeId;
        DateTime _FromDate;
        DateTime _ToDate;
        List<Transaction> lstDate;
        List<Transaction> initlst;
        User userSelected;
        RepClass _RepClass;
        bool State = true;
        bool Max;
        bool Min;
        // The first focus or search press of the search bar only sets this; later ones open the
        // search popup. Clearing the search text resets it (SearchBar_TextChanged).
        bool _bool;

        public Report(Task<List<Transaction>> tranList, User user)
        {
            InitializeComponent();
            _isBusy.IsRunning = true;
            _isBusy.IsVisible = true;
            TranList = tranList;
            userSelected = user;
            Setting.Settings.Check = "NO";
            if (string.IsNullOrEmpty(Setting.Settings.DefACC))
                userGroup = 1;
            else
                userGroup = int.Parse(Setting.Settings.DefACC) + 1;
            BtnPkrCUR.Text = Setting.Settings.DefCurrency;
            BtnPkrType.Text = App._resourceApp.GetString("All");
            _ToDate = DateTime.Today;
            _FromDate = new DateTime(_ToDate.Year, _ToDate.Month, 1);
            _DateFrom.Date = _FromDate;
            _DateTo.Date = _ToDate;
            UsrGrp = new SARepository<UserGroup>(App.Database).GetAllAsync().Result;
            CurrList = new SARepository<Currency>(App.Database).GetAllAsync();
            TypeList = new SARepository<TranType>(App.Database).GetAllAsync();
            region = new SARepository<Models.Region>(App.Database).GetAllAsync();
            OnTap(MBack, MBack_Clicked);
            OnTap(back, Back_Clicked);
            OnTap(forward, Forward_Clicked);
            OnTap(_pdf, Pdf_Clicked);
            OnTap(ExcelFile, Excel_Clicked);
        }

        static void OnTap(View view, EventHandler handler)
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += handler;
            view.GestureRecognizers.Add(tap);
        }

        void MBack_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        void SearchSucceed(object sender, EventArgs e)
        {
            Search search = (Search)sender;
            userSelected = (User)search.UserSelected;
            Searchbar.Text = userSelected.Name;
        }
    }
}
