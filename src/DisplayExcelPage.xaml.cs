/*
 * Books the rows held by the page's view model into the account ledger. Each unsaved row becomes a
 * transaction for its user in the chosen currency, and its amount is added to or taken from that
 * user's account balance. The constructor starts loading the transaction types and, outside basic
 * mode, user 1 with children; OnAppearing awaits those loads along with the currency list and
 * restores the saved default type and currency. Save_Clicked runs DO_OP, which for each row loads
 * the user and accounts through updateInfo and then hands a Trprocess to OnSavedDone, which writes
 * balances and transactions. These methods pass state through instance fields (CurrentUser,
 * CurrentAcc, CurrentAccTR, _AccBalance, DocNumber, _Transaction), so one row must finish before
 * the next starts.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SQLiteNetExtensions.Extensions;
using SQLiteNetExtensionsAsync.Extensions;
using SmartAccount.Models;
using System.Linq;
using SmartAccount._Calc;
using SmartAccount.Services;
using System.Data;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Animations;
using SmartAccount.Setting;
using static System.Net.WebRequestMethods;

namespace SmartAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DisplayExcelPage : ContentPage
    {
        /// <summary>
        /// Transaction-type query started in the constructor and awaited in OnAppearing, so it runs
        /// while the page is being built.
        /// </summary>
        Task<List<TranType>> _pickOfTrType;
        /// <summary>
        /// Currency every row is booked in, set by GetData from the saved default or by the
        /// currency picker; while it is 0, OnSavedDone writes nothing.
        /// </summary>
        int CurrencyId;
        
        /// <summary>
        /// Copy of the view model's document number, taken again for each row in DO_OP and parsed
        /// into each entry's QTY by OnSavedDone.
        /// </summary>
        string DocNumber;
        TranType TrType;
        /// <summary>
        /// User 1 with its children, loaded only outside basic mode; its account in the current
        /// currency receives the mirror entries.
        /// </summary>
        User _TrUser;
        Task<User> _truser;
        /// <summary>
        /// Owner of the row being saved, set by DO_OP and read by OnSavedDone for ids and notes.
        /// </summary>
        User CurrentUser;
        /// <summary>
        /// Currencies for the picker; while the list is empty, OnAppearing treats the page as not
        /// yet loaded.
        /// </summary>
        private List<Currency> _AccTapeList;
        /// <summary>
        /// pType used for saves outside basic mode: 2 when the page was built outside basic mode,
        /// otherwise 0, which sends OnSavedDone to its last branch.
        /// </summary>
        int _T;
        /// <summary>
        /// Balance of _TrUser's account in the current currency, refreshed by updateInfo for each
        /// row; DO_OP refuses a debit that would take it below zero.
        /// </summary>
        decimal _AccBalance;
        public Trprocess trprocess; 
        /// <summary>
        /// CurrentAccTR is _TrUser's account and CurrentAcc the row user's account, both in the
        /// current currency; updateInfo loads them and OnSavedDone changes and writes them.
        /// </summary>
        Account CurrentAccTR, CurrentAcc;
        /// <summary>
        /// Entry for the row user; _TrTr holds the paired entry, when there is one. Both are
        /// replaced at the start of each OnSavedDone call, and DO_OP reads _Transaction.Id
        /// afterwards.
        /// </summary>
        Transaction _Transaction;
        Transaction _TrTr;
        /// <summary>
        /// PushAsync is not awaited, so the catch sees only exceptions thrown before the task is
        /// returned.
        /// </summary>
        private void Question_Clicked(object sender, EventArgs e)
        {
            try
            {
                PopupNavigation.Instance.PushAsync(new HelpPage(1000));
            }
            catch { }
        }
        public DisplayExcelPage()
        {
            InitializeComponent();
            _AccTapeList = new List<Currency>();

            // The view model raises PickUser to ask the page to open its PickUser control.
            BindingContext = new ListViewGroupingViewModel();
            (BindingContext as ListViewGroupingViewModel).PickUser += PickedUser;
            // Later passed as pType for non-basic saves; see the field.
            _T = 0;
            if (!Settings.IsBasic)
            {
                _T = 2;

            }
            // Started here and not awaited; OnAppearing awaits the task.
            _pickOfTrType = new SARepository<TranType>(App.Database).GetAllAsync();
            if (!Settings.IsBasic)
            {
                // The task completes into _TrUser in OnAppearing; in basic mode it stays null and
                // is never awaited.
                _truser = new SARepository<User>(App.Database).GetWithChildAsync(1);

            }
            
        }

        /// <summary>
        /// The button only focuses the picker; the choice itself is handled in
        /// pickOfTrType_SelectedIndexChanged.
        /// </summary>
        private void GetTRtype_Clicked(object sender, EventArgs e)
        {
            pickOfTrType.Focus();
        }
        private void PickedUser(object sender, EventArgs e)
        {
            PickUser.Focus();
        }
        /// <summary>
        /// Focuses the currency picker; the choice is handled in pickOfCUR_SelectedIndexChanged.
        /// </summary>
        private void BtnPkrCUR_Clicked(object sender, EventArgs e)
        {
            pickOfCUR.Focus();
        }
        /// <summary>
        /// Shows the view model's error rows only when there are some; a null list makes Count()
        /// throw, which the empty catch ignores.
        /// </summary>
        private void Error_Tapped(object sender, EventArgs e)
        {
            try
            {
                if((BindingContext as ListViewGroupingViewModel).ErrorItems.Count() > 0)
                {
                    ErrorItems.ItemsSource = (BindingContext as ListViewGroupingViewModel).ErrorItems;
                    ErrorItems.Focus();
                }
            }
            catch
            {
            }
            

        }
        /// <summary>
        /// Same pattern as Error_Tapped, for the rows whose user was not found.
        /// </summary>
        private void Nodata_Tapped(object sender, EventArgs e)
        {
            try
            {
                if ((BindingContext as ListViewGroupingViewModel).NotFoundItems.Count() > 0)
                {
                    NotFoundItems.ItemsSource = (BindingContext as ListViewGroupingViewModel).NotFoundItems;
                    NotFoundItems.Focus();
                }
            }
            catch
            {
            }
            

        }

        /// <summary>
        /// Empties the view model's PhoneHasMultiUsers list when the control loses focus; a null
        /// list is ignored.
        /// </summary>
        private void UnFocused(object sender, FocusEventArgs e)
        {
            try
            {
                (BindingContext as ListViewGroupingViewModel).PhoneHasMultiUsers.Clear();
            }
            catch
            {
            }
            
        }

        /// <summary>
        /// The name is saved as the default currency, which GetData matches by name on the next
        /// load. With no selection SelectedCurrency is null, the first access throws, and
        /// CurrencyId keeps its previous value.
        /// </summary>
        private void pickOfCUR_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                var mset = sender as Picker;
                var SelectedCurrency = mset.SelectedItem as Currency;
                BtnPkrCUR.Text = SelectedCurrency.CurName;
                Settings.DefCurrency = BtnPkrCUR.Text;
                CurrencyId = SelectedCurrency.Id;
            }
            catch { }
        }

        /// <summary>
        /// The index, not the item, is saved; OnAppearing parses it back, so it picks the same type
        /// only while the list keeps its order.
        /// </summary>
        private void pickOfTrType_SelectedIndexChanged(object sender, EventArgs e)
        {
            var mset = sender as Picker;
            TrType = mset.SelectedItem as TranType;
            
            GetTRtype.Text = TrType.Tran_Type;
            Settings.DefTRTYPE = pickOfTrType.SelectedIndex.ToString();
        }
        /// <summary>
        /// Applies the saved default currency. When no default is saved, or the saved name matches
        /// no currency, the first currency is used and saved.
        /// </summary>
        async void GetData()
        {

            try
            {
                (BindingContext as ListViewGroupingViewModel).IsBusy = true;
                if(_AccTapeList?.Count !=0)
                {
                    BtnPkrCUR.Text = Settings.DefCurrency;
                    var DefaultCurrency = _AccTapeList.Where(c => c.CurName  == Settings.DefCurrency).FirstOrDefault();
                    if (string.IsNullOrEmpty(Settings.DefCurrency) || DefaultCurrency == null)
                    {
                        Settings.DefCurrency = _AccTapeList[0].CurName;
                        BtnPkrCUR.Text = Settings.DefCurrency;
                        DefaultCurrency = _AccTapeList[0];

                    }
                    // Only CurrencyId and BtnPkrCUR are set; this method never sets pickOfCUR's
                    // selection.
                    CurrencyId = DefaultCurrency.Id;

                    pickOfCUR.ItemsSource = _AccTapeList;
                }

                (BindingContext as ListViewGroupingViewModel).IsBusy = false;
            }
            catch (Exception ex)
            {
                (BindingContext as ListViewGroupingViewModel).IsBusy = false;
                // IsBusy was cleared first, so the busy state does not stay on behind the alert.
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
                
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Loads only while the currency list is empty, so later appearances keep the
                // user's current choices.
                if (_AccTapeList.Count == 0)
                {
                    _AccTapeList = await new SARepository<Currency>(App.Database).GetAllAsync();

                    if (!Settings.IsBasic)
                    {
                        // Awaits the user load started in the constructor.
                        _TrUser = await _truser;

                    }

                    pickOfTrType.ItemsSource = await _pickOfTrType;

                    // With no saved index the first transaction type is used.
                    if (string.IsNullOrEmpty(Settings.DefTRTYPE))
                    {
                        pickOfTrType.SelectedIndex = 0;
                    }
                    else
                    {
                        pickOfTrType.SelectedIndex = Int32.Parse(Settings.DefTRTYPE);
                    }

                    // The button text comes from the picker's own item list at the chosen index,
                    // and TrType is set to the matching item.
                    GetTRtype.Text = pickOfTrType.Items[pickOfTrType.SelectedIndex];
                    this.TrType = pickOfTrType.SelectedItem as TranType;
                    // GetData is async void and not awaited, so OnAppearing does not wait for it,
                    // and its errors are shown by its own catch.
                    GetData();
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
                
            }

        }

       



        /// <summary>
        /// DO_OP runs only when there is a document number and at least one row. The balance check
        /// runs in both cases, on a worker thread, for every row's user in the current currency.
        /// Exceptions from either step are swallowed.
        /// </summary>
        async void Save_Clicked(object sender, EventArgs e)
        {
            try
            {
                if ((!string.IsNullOrEmpty((BindingContext as ListViewGroupingViewModel).DocNumber)) && ((BindingContext as ListViewGroupingViewModel).Items?.Count() > 0))
                {

                    await DO_OP();
                }
                // With ConfigureAwait(false) the rest of the method may resume off the UI thread;
                // nothing follows, so no UI is touched there.
                await Task.Run(() => CheckBalances.CheckBalanceExcel((BindingContext as ListViewGroupingViewModel).Items.Select(a => a.UserId).ToList(), CurrencyId)).ConfigureAwait(false);
            }
            catch { }
            
        }
        /// <summary>
        /// Loads the accounts for one row into fields for OnSavedDone: outside basic mode _TrUser's
        /// account and its balance, then the account of user id, all in the current currency.
        /// </summary>
        async Task updateInfo(int id)
        {
            if (!Settings.IsBasic)
            {
                var acc3 = await new SARepository<Account>(App.Database).GetAsync(a => a.CurrencyId == this.CurrencyId && a.UserId == _TrUser.Id);
                CurrentAccTR = acc3;
                _AccBalance = CurrentAccTR.AccBalance;


            }

            var accc = await new SARepository<Account>(App.Database).GetAsync(a => a.CurrencyId == this.CurrencyId && a.UserId == id);
            CurrentAcc = accc;

        }
        
        /// <summary>
        /// Saves every unsaved row in order, stopping at the first row whose debit would overdraw
        /// _TrUser's account.
        /// </summary>
        async Task DO_OP()
        {
            try
            {

            // Without a transaction type nothing is saved; the alert uses the same resource text
            // as title and message.
            if (pickOfTrType.SelectedIndex == -1)
                {
                    await DisplayAlert(App._resourceApp.GetString("trType"), App._resourceApp.GetString("trType"), App._resourceApp.GetString("ok"));
                    return;
                }
                // The document number becomes each entry's QTY: one that is not a whole number is
                // refused here, before any balance is written.
                int.Parse((BindingContext as ListViewGroupingViewModel).DocNumber);

                // Rows already marked IsSaved are skipped, so saving again writes no second entry
                // for them.
                foreach (var item in (BindingContext as ListViewGroupingViewModel).Items)
                {

                    if (!item.IsSaved)
                    {

                        DocNumber = (BindingContext as ListViewGroupingViewModel).DocNumber;
                        CurrentUser = await new SARepository<User>(App.Database).GetWithChildAsync(item.UserId);
                        if (CurrentUser != null)
                        {
                            if (!item.IsSaved)
                            {
                                // radio marks a credit. Example: Credit 50, Debit 30 gives radio
                                // true and amount "50"; Credit 0, Debit 30 gives false and "30";
                                // both zero gives false and "0".
                                bool radio = false;
                                if (item.Credit > 0)
                                {
                                    radio = true;
                                }
                                else
                                {
                                    radio = false;
                                }
                                (BindingContext as ListViewGroupingViewModel).IsBusy = true;

                                var curr = _AccTapeList.Where(a => a.Id == CurrencyId).FirstOrDefault();
                                Currency CurrentCurrency = await OperationViewModel.CheckAccount(curr, CurrentUser, 0);
                                // Called for each row after the currency is chosen, so balances
                                // written for earlier rows count in later checks.
                                await updateInfo(item.UserId);
                                


                                string _amnt = item.Credit > 0 ? item.Credit.ToString() : item.Debit.ToString();

                                // Basic mode always uses pType 2 and has no balance check.
                                if (Settings.IsBasic)
                                {
                                    trprocess = null;
                                    trprocess = new Trprocess()
                                    {
                                        _Amnt = _amnt,
                                        pType = 2,
                                        TrTaype = TrType,
                                        radio = radio,
                                        _TranDate = Convert.ToDateTime(item.Date),
                                        _Note = item.Description
                                    };




                                    await OnSavedDone(trprocess);

                                

                                    
                                }
                                else
                                {
                                    // Only debits are checked, against _TrUser's balance. Example:
                                    // _AccBalance 100 and debit 150 give -50, so the alert shows.
                                    // The return leaves the loop: later rows stay unsaved and
                                    // earlier rows keep IsSaved.
                                    if (((_AccBalance - decimal.Parse(_amnt)) < 0) && (!radio))
                                    {
                                        await DisplayAlert(App._resourceApp.GetString("Bal"), App._resourceApp.GetString("Boxbal"),
                                                    App._resourceApp.GetString("ok"));
                                        (BindingContext as ListViewGroupingViewModel).IsBusy = false;

                                        return;
                                    }
                                    try
                                    {
                                        trprocess = null;
                                        // pType is _T, which is 2 when the page was built outside
                                        // basic mode.
                                        trprocess = new Trprocess()
                                        {
                                            _Amnt = _amnt,
                                            pType = _T,
                                            TrTaype = TrType,
                                            radio = radio,
                                            _TranDate = Convert.ToDateTime(item.Date),
                                            _Note = item.Description
                                        };






                                        await OnSavedDone(trprocess);

                                        


                                    }
                                    catch (Exception ex)
                                    {
                                        (BindingContext as ListViewGroupingViewModel).IsBusy = false;

                                        await DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));

                                    }
                                }





                            }

                            // IsSaved is set after OnSavedDone returns. OnSavedDone catches its
                            // own exceptions, so the flag is set only when the entry was stored
                            // (it got an Id); a row that showed an error is tried again.
                            item.IsSaved = _Transaction.Id > 0;

                        }
                    }
                    




                }
                (BindingContext as ListViewGroupingViewModel).IsBusy = false;
            }
            catch (Exception ex)
            {
                (BindingContext as ListViewGroupingViewModel).IsBusy = false;
                await DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
                
            }
            
        }
        

        /// <summary>
        /// Writes one row from the fields DO_OP and updateInfo set: pType 1 moves an amount between
        /// CurrentUser and the user in TrTaype, pType 2 books a credit or debit on the row user
        /// and, outside basic mode, mirrors it on _TrUser, and any other pType books on the row
        /// user only. Each path saves its transactions synchronously through Wait().
        /// </summary>
        async Task OnSavedDone(Trprocess _trparam)
        {
            _Transaction = new Transaction();
            _TrTr = new Transaction();
            int _VoucherNo;

            // TrTaype is cast to User in this branch and to TranType in the others.
            if (_trparam.pType == 1)
            {
                User BftUser = (User)_trparam.TrTaype;

                if (CurrencyId > 0)
                {
                    try
                    {

                        var acc = await new SARepository<Account>(App.Database).GetAsync(a => a.CurrencyId == CurrencyId && a.UserId == BftUser.Id);
                        // Voucher numbers come from Settings.SERNO: "41" gives 42, which is saved
                        // back before any balance is written, so a later failure still uses up the
                        // number.
                        _VoucherNo = int.Parse(Settings.SERNO) + 1;
                        Settings.SERNO = _VoucherNo.ToString();
                        // Green for a balance above zero, red for zero or less.
                        acc.AccBalance = (acc.AccBalance + decimal.Parse(_trparam._Amnt));
                        if (acc.AccBalance > 0)
                        {
                            acc.LabelColor = "Green";
                        }
                        else
                        {
                            acc.LabelColor = "Red";
                        }
                        // The amount is taken from the current user's account and added to the
                        // recipient's.
                        CurrentAcc.AccBalance = (CurrentAcc.AccBalance - decimal.Parse(_trparam._Amnt));
                        if (CurrentAcc.AccBalance > 0)
                        {
                            CurrentAcc.LabelColor = "Green";
                        }
                        else
                        {
                            CurrentAcc.LabelColor = "Red";
                        }
                        await new SARepository<Account>(App.Database).UpdateAsync(acc);
                        await new SARepository<Account>(App.Database).UpdateAsync(CurrentAcc);

                        // Both entries share the voucher number: a debit on the current user
                        // pointing To the recipient, and a credit on the recipient pointing From
                        // the current user.
                        _Transaction.UserId = CurrentUser.Id;
                        _Transaction.CurrencyId = CurrencyId;
                        _Transaction.VoucherNo = _VoucherNo;
                        _Transaction.To = BftUser.Id;
                        _Transaction.RealTrDate = DateTime.Now;
                        _Transaction.Debit = decimal.Parse(_trparam._Amnt);
                        _Transaction.Credit = 0;
                        _Transaction.Note = "(" + App._resourceApp.GetString("trTo") + ": " + BftUser.Name + ") " + _trparam._Note;
                        _Transaction.TranDate = _trparam._TranDate;


                        _TrTr.UserId = BftUser.Id;
                        _TrTr.CurrencyId = CurrencyId;
                        _TrTr.VoucherNo = _VoucherNo;
                        _TrTr.From = CurrentUser.Id;
                        _TrTr.Debit = 0;
                        _TrTr.RealTrDate = DateTime.Now;
                        _TrTr.Credit = decimal.Parse(_trparam._Amnt);
                        _TrTr.Note = "(" + App._resourceApp.GetString("trFrom") + ": " + CurrentUser.Name + ") " + _trparam._Note;
                        _TrTr.TranDate = _trparam._TranDate;

                        new SARepository<Transaction>(App.Database).SaveEntityAsync(_Transaction).Wait();
                        new SARepository<Transaction>(App.Database).SaveEntityAsync(_TrTr).Wait();
                        _trparam = null;

                    }
                    catch
                    {
                        // Any failure in the transfer shows a general message rather than the
                        // exception text.
                        await DisplayAlert(App._resourceApp.GetString("error"), App._resourceApp.GetString("sError"), App._resourceApp.GetString("ok"));
                        
                    }
                }

            }
            else if (_trparam.pType == 2)
            {

                if (CurrencyId > 0)
                {
                    try
                    {

                        TranType TrType = (TranType)_trparam.TrTaype;
                        // When no type was given or it has Id 0, transaction type 1 is used.
                        if (TrType == null || TrType.Id == 0)
                        {
                            TrType = new SARepository<TranType>(App.Database).GetWithChildAsync(1).Result;
                        }

                        // A credit adds the amount to the row user's balance; the else branch
                        // subtracts it for a debit.
                        if (_trparam.radio == true)
                        {
                            _VoucherNo = int.Parse(Settings.SERNO) + 1;
                            Settings.SERNO = _VoucherNo.ToString();

                            CurrentAcc.AccBalance = (CurrentAcc.AccBalance + decimal.Parse(_trparam._Amnt));
                            if (CurrentAcc.AccBalance > 0)
                            {
                                CurrentAcc.LabelColor = "Green";
                            }
                            else
                            {
                                CurrentAcc.LabelColor = "Red";
                            }
                            await new SARepository<Account>(App.Database).UpdateAsync(CurrentAcc);

                            // QTY holds the document number, checked in DO_OP before any write.
                            _Transaction.QTY = int.Parse(DocNumber);
                            _Transaction.TranTypeId = TrType.Id;
                            _Transaction.UserId = CurrentUser.Id;
                            _Transaction.CurrencyId = CurrencyId;
                            _Transaction.VoucherNo = _VoucherNo;
                            _Transaction.RealTrDate = DateTime.Now;
                            _Transaction.Debit = 0;
                            _Transaction.Credit = decimal.Parse(_trparam._Amnt);
                            _Transaction.Note = _trparam._Note;
                            _Transaction.TranDate = _trparam._TranDate;
                            new SARepository<Transaction>(App.Database).SaveEntityAsync(_Transaction).Wait();


                            if (!Settings.IsBasic)
                            {

                                // The mirror entry is written only when _TrUser's Transactions
                                // list is loaded; otherwise only the row user's entry is saved.
                                if (_TrUser.Transactions != null)
                                {
                                    // _TrUser's balance moves in the same direction as the row
                                    // user's, but its entry sits on the opposite side, a debit
                                    // against the row user's credit.
                                    CurrentAccTR.AccBalance = (CurrentAccTR.AccBalance + decimal.Parse(_trparam._Amnt));
                                    await new SARepository<Account>(App.Database).UpdateAsync(CurrentAccTR);

                                    _TrTr.QTY = int.Parse(DocNumber);
                                    _TrTr.TranTypeId = TrType.Id;
                                    _TrTr.UserId = _TrUser.Id;
                                    _TrTr.CurrencyId = CurrencyId;
                                    _TrTr.VoucherNo = _VoucherNo;
                                    _TrTr.RealTrDate = DateTime.Now;
                                    _TrTr.Debit = decimal.Parse(_trparam._Amnt);
                                    _TrTr.Credit = 0;
                                    // The note is the "Adding" text followed by the row user's
                                    // name in brackets and the row note.
                                    _TrTr.Note = App._resourceApp.GetString("Adding") + "(" + CurrentUser.Name + ")" + _trparam._Note;
                                    _TrTr.TranDate = _trparam._TranDate;
                                    new SARepository<Transaction>(App.Database).SaveEntityAsync(_TrTr).Wait();
                                }


                            }

                        }
                        else
                        {
                            // Debit path: the mirror of the credit path above, with the signs
                            // reversed.
                            _VoucherNo = int.Parse(Settings.SERNO) + 1;
                            Settings.SERNO = _VoucherNo.ToString();
                            CurrentAcc.AccBalance = (CurrentAcc.AccBalance - decimal.Parse(_trparam._Amnt));
                            if (CurrentAcc.AccBalance > 0)
                            {
                                CurrentAcc.LabelColor = "Green";
                            }
                            else
                            {
                                CurrentAcc.LabelColor = "Red";
                            }
                            await new SARepository<Account>(App.Database).UpdateAsync(CurrentAcc);

                            _Transaction.QTY = int.Parse(DocNumber);
                            _Transaction.TranTypeId = TrType.Id;
                            _Transaction.UserId = CurrentUser.Id;
                            _Transaction.CurrencyId = CurrencyId;
                            _Transaction.VoucherNo = _VoucherNo;
                            _Transaction.RealTrDate = DateTime.Now;
                            _Transaction.Debit = decimal.Parse(_trparam._Amnt);
                            _Transaction.Credit = 0;
                            _Transaction.Note = _trparam._Note;
                            _Transaction.TranDate = _trparam._TranDate;

                            new SARepository<Transaction>(App.Database).SaveEntityAsync(_Transaction).Wait();


                            if (!Settings.IsBasic)
                            {

                                if (_TrUser.Transactions != null)
                                {
                                    // Balance goes down with the row user's, while the paired
                                    // entry is recorded as a credit.
                                    CurrentAccTR.AccBalance = (CurrentAccTR.AccBalance - decimal.Parse(_trparam._Amnt));
                                    await new SARepository<Account>(App.Database).UpdateAsync(CurrentAccTR);

                                    _TrTr.QTY = int.Parse(DocNumber);
                                    _TrTr.TranTypeId = TrType.Id;
                                    _TrTr.UserId = _TrUser.Id;
                                    _TrTr.CurrencyId = CurrencyId;
                                    _TrTr.VoucherNo = _VoucherNo;
                                    _TrTr.Debit = 0;
                                    _TrTr.RealTrDate = DateTime.Now;
                                    _TrTr.Credit = decimal.Parse(_trparam._Amnt);
                                    // The note starts with the "Dissc" text here instead of
                                    // "Adding".
                                    _TrTr.Note = App._resourceApp.GetString("Dissc") + "(" + CurrentUser.Name + ")" + _trparam._Note;
                                    _TrTr.TranDate = _trparam._TranDate;
                                    new SARepository<Transaction>(App.Database).SaveEntityAsync(_TrTr).Wait();
                                }
                            }
                        }

                        _trparam = null;
                    }
                    catch (Exception exq)
                    {
                        await DisplayAlert(App._resourceApp.GetString("error"), exq.Message, App._resourceApp.GetString("ok"));
                        
                    }




                }
            }
            else
            {
                // This lookup runs outside the try below, so a failure here reaches the caller
                // instead of this method's alert.
                TranType TrType = (TranType)_trparam.TrTaype;

                if (TrType == null || TrType.Id == 0)
                {
                    TrType = new SARepository<TranType>(App.Database).GetWithChildAsync(1).Result;
                }

                // Only the row user's account changes on this path; there is no paired entry.
                if (CurrencyId > 0)
                {
                    try
                    {
                        if (_trparam.radio == true)
                        {
                            _VoucherNo = int.Parse(Settings.SERNO) + 1;
                            Settings.SERNO = _VoucherNo.ToString();
                            CurrentAcc.AccBalance = (CurrentAcc.AccBalance + decimal.Parse(_trparam._Amnt));
                            if (CurrentAcc.AccBalance > 0)
                            {
                                CurrentAcc.LabelColor = "Green";
                            }
                            else
                            {
                                CurrentAcc.LabelColor = "Red";
                            }
                            await new SARepository<Account>(App.Database).UpdateAsync(CurrentAcc);

                            _Transaction.QTY = int.Parse(DocNumber);
                            _Transaction.TranTypeId = TrType.Id;
                            _Transaction.UserId = CurrentUser.Id;
                            _Transaction.CurrencyId = CurrencyId;
                            _Transaction.VoucherNo = _VoucherNo;
                            _Transaction.RealTrDate = DateTime.Now;
                            // From and To are both set to 3 on this path.
                            _Transaction.From = 3;
                            _Transaction.To = 3;
                            _Transaction.Debit = 0;
                            _Transaction.Credit = decimal.Parse(_trparam._Amnt);
                            // The note is the "noCash" text, a "#" separator and the row note.
                            _Transaction.Note = App._resourceApp.GetString("noCash") + "#" + _trparam._Note;
                            _Transaction.TranDate = _trparam._TranDate;
                            new SARepository<Transaction>(App.Database).SaveEntityAsync(_Transaction).Wait();


                        }
                        else
                        {
                            // Debit path, same as the credit path above with the sign reversed.
                            _VoucherNo = int.Parse(Settings.SERNO) + 1;
                            Settings.SERNO = _VoucherNo.ToString();
                            CurrentAcc.AccBalance = (CurrentAcc.AccBalance - decimal.Parse(_trparam._Amnt));
                            if (CurrentAcc.AccBalance > 0)
                            {
                                CurrentAcc.LabelColor = "Green";
                            }
                            else
                            {
                                CurrentAcc.LabelColor = "Red";
                            }
                            await new SARepository<Account>(App.Database).UpdateAsync(CurrentAcc);

                            _Transaction.QTY = int.Parse(DocNumber);
                            _Transaction.TranTypeId = TrType.Id;
                            _Transaction.UserId = CurrentUser.Id;
                            _Transaction.CurrencyId = CurrencyId;
                            _Transaction.VoucherNo = _VoucherNo;
                            _Transaction.RealTrDate = DateTime.Now;
                            _Transaction.From = 3;
                            _Transaction.To = 3;
                            _Transaction.Debit = decimal.Parse(_trparam._Amnt);
                            _Transaction.Credit = 0;
                            _Transaction.Note = App._resourceApp.GetString("noCash") + "#" + _trparam._Note;
                            _Transaction.TranDate = _trparam._TranDate;
                            new SARepository<Transaction>(App.Database).SaveEntityAsync(_Transaction).Wait();

                        }
                        _trparam = null;

                    }
                    catch (Exception exq)
                    {
                        await DisplayAlert(App._resourceApp.GetString("error"), exq.Message, App._resourceApp.GetString("ok"));
                        
                    }
                }
            }
        }

 
    }
}
