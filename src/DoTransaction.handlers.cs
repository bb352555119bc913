/*
 * Keeps one user's ledger for the current currency on this page and turns popup results into
 * stored transactions. Toolbar handlers open popups for editing, adding, transferring or help, and
 * most act only when Settings.Check is "NO". The add popups raise events, and their handlers take
 * a Trprocess from the sender and pass it to Add_Clicked. Add_Clicked writes the transaction rows,
 * changes the cached Account balances in memory and in the database, advances the voucher serial
 * in Settings.SERNO and puts the new row at the top of transactionList. OnAppearing loads the
 * user, and outside basic mode the treasury user, on the first appearance only, then fills
 * transactionList and calls tr_update, which recalculates the balance from that list.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using SmartAccount.Models;
using SmartAccount.Setting;
using Xamarin.Forms;

namespace SmartAccount
{
    public partial class DoTransaction : ContentPage
    {
        /// <summary>
        /// Opens the EditAcc popup bound to the current user. Nothing happens until _User has
        /// loaded and Settings.Check is "NO". The push is not awaited.
        /// </summary>
        private void Edit_Activated(object sender, EventArgs e)
        {
            if(Settings.Check == "NO")
            {
            if (_User != null)
            {
                    EditAcc page = new EditAcc
                    {
                        BindingContext = _User
                    };
                    // The handler is attached before the push so the popup's result reaches this
                    // page.
                    page.EditedSucceeded += _EditedSucceeded;
                PopupNavigation.Instance.PushAsync(page);
            }
            }
        }
        /// <summary>
        /// Raised by the TypeOfTrans popup, which Add_Activated opens outside basic mode. The cast
        /// takes that popup's _TrProcess and passes it to Add_Clicked. A sender of any other type
        /// throws InvalidCastException, which is shown as an alert. Add_Clicked is async void, so
        /// errors after its first await never reach this catch.
        /// </summary>
        void SavedSucceededd(object sender, EventArgs e)
        {
            try
            {
                TypeOfTrans page = (TypeOfTrans)sender;
                Add_Clicked(page._TrProcess);
            }
            catch (Exception ex)
            {
                DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }
        /// <summary>
        /// Same routing as SavedSucceededd, but for the AddTran popup used in basic mode, whose
        /// parameter is read from trprocess.
        /// </summary>
        async void _SavedSucceeded(object sender, EventArgs e)
        {
            try
            {
                AddTran page = (AddTran)sender;
                Add_Clicked(page.trprocess);
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));

            }
        }
        /// <summary>
        /// Recalculates the treasury balance from the stored rows as -(credits - debits), which
        /// equals debits minus credits. For example, credits of 300 and debits of 500 give -1 ×
        /// (300 - 500) = 200. The account is saved and the treasury label rewritten only when that
        /// figure differs from acc.AccBalance; otherwise the label keeps what OnAppearing put
        /// there.
        /// </summary>
        async void CheckTrBalance(Account acc)
        {
            try
            {
            // The filter uses currency.Id and _TrUser.Id rather than fields of acc, so acc must be
            // the treasury user's account in the current currency, which is what OnAppearing
            // passes.
            var list = await new SARepository<Transaction>(App.Database).GetALLWhereAsync(t=>t.CurrencyId==currency.Id&&t.UserId==_TrUser.Id);
            // The sign here is the reverse of tr_update (credits minus debits). It matches the
            // treasury rows Add_Clicked writes, where a credit to the user becomes a debit to the
            // treasury and raises the treasury balance.
            var CurBalance = -1m * (list.Sum(item => item.Credit)-list.Sum(item => item.Debit));
            if (CurBalance != acc.AccBalance)
            {
                acc.AccBalance = CurBalance;
                await new SARepository<Account>(App.Database).UpdateAsync(acc);
                _TrBal.Text = App._resourceApp.GetString("Treasury") + " :  " + String.Format(App.AmtFormat, acc.AccBalance) + " " + _Desc;

            }
            }
            catch (Exception ex)
            {
                await DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }
        /// <summary>
        /// Recalculates the user's balance from the in-memory transactionList as credits minus
        /// debits. For example, credits of 1000 and debits of 250 give 750. An empty list changes
        /// nothing and leaves ItemsSource alone. Every exception is swallowed.
        /// </summary>
        async void tr_update()
        {
            try
            {
                decimal AccBal1 = 0m;
                if (transactionList.Count != 0)
                {
                        // The list is rebound on each call, so rows added to transactionList
                        // appear even if it was never bound before.
                        list.ItemsSource = transactionList;
                        AccBal1 = transactionList.Sum(item => item.Credit) - transactionList.Sum(item => item.Debit);
                        // The account is stored and the label updated only when the recalculated
                        // figure differs from the cached balance.
                        if (AccBal1 != CurrentAcc.AccBalance)
                        {
                            CurrentAcc.AccBalance = AccBal1;
                            // Negative balances show white on red and positive ones green on
                            // yellow. Zero keeps whatever colours the label already had.
                            if (CurrentAcc.AccBalance < 0)
                            {
                                lblBalance.TextColor = Color.White;
                                lblBalance.BackgroundColor = Color.Red;
                            }
                            else if (CurrentAcc.AccBalance > 0)
                            {
                                lblBalance.TextColor = Color.Green;
                                lblBalance.BackgroundColor = Color.Yellow;
                            }
                            await new SARepository<Account>(App.Database).UpdateAsync(CurrentAcc);
                            lblBalance.Text = String.Format(App.AmtFormat, CurrentAcc.AccBalance);
                        }  
                }
                }
            catch
            {
            }
        }
        /// <summary>
        /// Chooses the popup by mode. Basic mode opens AddTran with a zero amount, 0 and the user
        /// name. Otherwise TypeOfTrans opens seeded with the treasury balance. CurrentAccTR is set
        /// only by OnAppearing's non-basic branch, so it must have run first.
        /// </summary>
        async void Add_Activated(object sender, EventArgs e)
        {
            try
            {
                if (Settings.Check == "NO")
                {
                    if (_User != null)
                    {
                        if (Settings.IsBasic)
                        {
                            AddTran page = new AddTran(0m, 0, _User.Name);
                            page.SavedSucceeded += _SavedSucceeded;
                            await PopupNavigation.Instance.PushAsync(page);
                        }
                        else
                        {
                            // If CurrentAccTR was never loaded, this throws
                            // NullReferenceException, which the catch below shows as an alert.
                            TypeOfTrans page = new TypeOfTrans(CurrentAccTR.AccBalance, _User.Name);
                            page.SavedSucceededd += SavedSucceededd;
                            await PopupNavigation.Instance.PushAsync(page);
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                await DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }
        /// <summary>
        /// Opens the Transfer popup with the current balance and currency id. A null CurrentAcc or
        /// currency throws here and the empty catch hides it. The push is not awaited, so failures
        /// inside the push are not seen here.
        /// </summary>
        void Exchange_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (Settings.Check == "NO")
                {
                    if (_User != null)
                    {
                        Transfer page = new Transfer(CurrentAcc.AccBalance,currency.Id, _User.Name);
                        page.SavedSucceeded += SavedSucceeded;
                        PopupNavigation.Instance.PushAsync(page);
                    }
                }
            }
            catch 
            {
            }
        }
        /// <summary>
        /// Reloads the currency and its child records by id. The task is kept in _currency and its
        /// result replaces currency.
        /// </summary>
        async void updateCurr()
        {
            try
            {
               _currency= new SARepository<Currency>(App.Database).GetREcursiveWithChildAsync(currency.Id);
                currency = await _currency;
            }
            catch (Exception ex)
            {
               await DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }

        /// <summary>
        /// Loads the page only while check1 is true. check1 is cleared at the end of a successful
        /// pass, so later appearances skip the reload. If an exception is thrown, check1 stays true
        /// and the next appearance tries again.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                if (check1)
                {
                    {
                        // The busy indicator is hidden again on every exit path: after the list is
                        // built, in the else branch, or in the catch.
                        _isBusy.IsRunning = true;
                        _isBusy.IsVisible = true;
                        // _user is a task created elsewhere. Awaiting it again after it completes
                        // returns the same user.
                        _User = await _user;
                        BindingContext = _User;
                        if (!Settings.IsBasic)
                        {
                            // Only outside basic mode is the treasury user needed. If either user
                            // is missing, CurrentAcc and CurrentAccTR stay as they were.
                            _TrUser = await _truser;

                            if (_TrUser != null)
                            {
                                if (_User != null)
                                {
                                    // Looks up the account for this user and currency. A null
                                    // result makes the next access throw, and the catch below
                                    // reports it.
                                    var c = await new SARepository<Account>(App.Database).GetAsync(a => a.CurrencyId == currency.Id && a.UserId == _User.Id);
                                    CurrentAcc = c;
                                    if (CurrentAcc.AccBalance < 0)
                                    {
                                        lblBalance.TextColor = Color.White;
                                        lblBalance.BackgroundColor = Color.Red;
                                    }
                                    else if (CurrentAcc.AccBalance > 0)
                                    {
                                        lblBalance.TextColor = Color.Green;
                                        lblBalance.BackgroundColor = Color.Yellow;
                                    }
                                    lblBalance.Text = String.Format(App.AmtFormat, CurrentAcc.AccBalance);
                                    // Looks up the treasury user's account in the same currency.
                                    // Add_Clicked later changes this account when it mirrors
                                    // additions and deductions.
                                    var res = await new SARepository<Account>(App.Database).GetAsync(a => a.CurrencyId == currency.Id && a.UserId == _TrUser.Id);
                                    CurrentAccTR = res;
                                    _TrBal.Text = App._resourceApp.GetString("Treasury") + " :  " + String.Format(App.AmtFormat, CurrentAccTR.AccBalance) + " " + _Desc;
                                    // The treasury balance is rechecked against the stored
                                    // transactions without blocking the page. The label set just above
                                    // may later be replaced by the corrected figure.
                                    CheckTrBalance(CurrentAccTR);
                                }
                                
                            }
                        }
                        else
                        {
                            if (_User != null)
                            {
                                // In basic mode there is no treasury figure, so this label shows
                                // the user name and description in bold instead.
                                _TrBal.Text = _User.Name +" # "+ _Desc;
                                _TrBal.FontAttributes = FontAttributes.Bold;
                                _TrBal.FontSize = 15;
                                var c = await new SARepository<Account>(App.Database).GetAsync(a => a.CurrencyId == currency.Id && a.UserId == _User.Id);
                                CurrentAcc = c;
                                if (CurrentAcc.AccBalance < 0)
                                {
                                    lblBalance.TextColor = Color.White;
                                    lblBalance.BackgroundColor = Color.Red;
                                }
                                else if (CurrentAcc.AccBalance > 0)
                                {
                                    lblBalance.TextColor = Color.Green;
                                    lblBalance.BackgroundColor = Color.Yellow;
                                }
                                lblBalance.Text = String.Format(App.AmtFormat, CurrentAcc.AccBalance);
                            }
                        }

                        // The list is rebuilt from _User.Transactions only when the user has
                        // transactions and check is still false, and check is then set to true.
                        // Add_Clicked also sets check once the user has any transactions, which
                        // blocks later rebuilds.
                        if (_User.Transactions.Count != 0 && !check)
                        {
                            if (transactionList.Count != 0)
                            {
                                transactionList.Clear();
                            }
                            // Only rows in the current currency are kept. Inserting each at index
                            // 0 reverses the source order: A, B, C shows as C, B, A.
                            var q = _User.Transactions.Where(a => a.CurrencyId == currency.Id);
                            // Both branches insert in the same way. The first pass only clears
                            // IsFirstLogin.
                            if (IsFirstLogin)
                            {
                                IsFirstLogin = false;
                                foreach (var item in q)
                                {
                                    transactionList.Insert(0, item);
                                }
                            }
                            else
                            {
                                foreach (var item in q)
                                {
                                    transactionList.Insert(0, item);
                                }
                            }
                            check = true;
                            // tr_update is not awaited, so the busy indicator is hidden before the
                            // balance check finishes.
                            tr_update();
                            _isBusy.IsRunning = false;
                            _isBusy.IsVisible = false;
                        }
                        else
                        {
                                tr_update();
                                _isBusy.IsRunning = false;
                                _isBusy.IsVisible = false;
                        }
                    }
                    check1 = false;
                 }
            }
            catch (Exception ex)
            {
                _isBusy.IsRunning = false;
                _isBusy.IsVisible = false;

                await DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }
        /// <summary>
        /// Posts one operation chosen by _trparam.pType. Type 1 moves money to another user. Type 2
        /// credits or debits the user and, outside basic mode, mirrors the change on the treasury.
        /// Any other type writes a no-cash entry on the user only. Nothing is posted unless
        /// Settings.Check is "NO" and both navigation collections are loaded.
        /// </summary>
        async void Add_Clicked(Trprocess _trparam)
        {
            // The inner blocks record failure in resultCode and error, and the alert is shown
            // after the try block ends.
            const int RESULT = 0;
            const int ERROR = 1;
            int resultCode;
            Exception error = null;
            try
            {
                _isBusy.IsRunning= true;
                _isBusy.IsVisible = true;
                if (Settings.Check == "NO")
                {
                    // If either collection is null, no transaction is written and Update is not
                    // called.
                    if (_User.Transactions != null && currency.Transactions!=null)
                    {
                        _footer.IsVisible = true;
                        // New objects are made on every call. _Transaction is the current user's
                        // row and _TrTr is the counterpart row.
                        _Transaction = new Transaction();
                        _TrTr = new Transaction();
                        int _VoucherNo;
                        if (_trparam.pType == 1)
                        {
                            // For type 1, TrTaype holds the receiving User. Any other object
                            // throws InvalidCastException outside the inner try, and the outer
                            // catch shows its message.
                            User BftUser = (User)_trparam.TrTaype;
                            // A currency id of zero or less skips posting entirely.
                            if (currency.Id > 0)
                            {
                                try
                                {
                                    var acc1 = await new SARepository<Account>(App.Database).GetAsync(a => a.CurrencyId == currency.Id && a.UserId == BftUser.Id);
                                    // Once the user has transactions, check becomes true. The new
                                    // row is then only inserted and the list is not rebound.
                                    if (_User.Transactions.Count != 0)
                                    {
                                        check = true;
                                    }
                                    // Takes the next voucher number from the stored serial: "41"
                                    // becomes 42 and is written back before any database work.
                                    // Both rows share it. The number stays used even if a later
                                    // step throws, and a non-numeric serial makes int.Parse throw.
                                    _VoucherNo = int.Parse(Settings.SERNO) + 1;
                                    Settings.SERNO = _VoucherNo.ToString();
                                    // The amount text is parsed with decimal.Parse using the
                                    // current culture. For example, a recipient at 100 and a
                                    // sender at 400 with amount 150 end at 250 and 250.
                                    acc1.AccBalance += decimal.Parse(_trparam._Amnt);
                                    // Only a positive balance gets "Green". Zero and negative
                                    // balances are stored as "Red".
                                    if (acc1.AccBalance > 0)
                                    {
                                        acc1.LabelColor = "Green";
                                    }
                                    else
                                    {
                                        acc1.LabelColor = "Red";
                                    }
                                    CurrentAcc.AccBalance-= decimal.Parse(_trparam._Amnt);
                                    if (CurrentAcc.AccBalance > 0)
                                    {
                                        CurrentAcc.LabelColor = "Green";
                                    }
                                    else
                                    {
                                        CurrentAcc.LabelColor = "Red";
                                    }
                                    // Both accounts are saved before either transaction row is
                                    // written.
                                    await new SARepository<Account>(App.Database).UpdateAsync(acc1);
                                    await new SARepository<Account>(App.Database).UpdateAsync(CurrentAcc);
                                    _Transaction.UserId = _User.Id;
                                    _Transaction.CurrencyId = currency.Id;
                                    _Transaction.VoucherNo = _VoucherNo;
                                    // The sender's row is a debit pointing To the recipient. The
                                    // recipient's row is a credit of the same amount pointing From
                                    // the sender.
                                    _Transaction.To = BftUser.Id;
                                    _Transaction.RealTrDate = DateTime.Now;
                                    _Transaction.Debit = decimal.Parse(_trparam._Amnt);
                                    _Transaction.Credit = 0;
                                    _Transaction.Note = "(" + App._resourceApp.GetString("trTo") + ": " + BftUser.Name + ") " + _trparam._Note;
                                    _Transaction.TranDate = _trparam._TranDate;

                                    _TrTr.UserId = BftUser.Id;
                                    _TrTr.CurrencyId = currency.Id; 
                                    _TrTr.VoucherNo = _VoucherNo;
                                    _TrTr.From = _User.Id;
                                    _TrTr.Debit = 0;
                                    _TrTr.RealTrDate = DateTime.Now; 
                                    _TrTr.Credit = decimal.Parse(_trparam._Amnt);
                                    _TrTr.Note = "(" + App._resourceApp.GetString("trFrom") + ": " + _User.Name + ") " + _trparam._Note;
                                    _TrTr.TranDate = _trparam._TranDate;

                                    // Wait() blocks until each save finishes. A failure arrives
                                    // wrapped in AggregateException and is caught by the inner
                                    // catch.
                                    new SARepository<Transaction>(App.Database).SaveEntityAsync(_Transaction).Wait();
                                    new SARepository<Transaction>(App.Database).SaveEntityAsync(_TrTr).Wait();
                                    // The label shows the balance adjusted in memory, not one
                                    // recalculated from the stored rows.
                                    lblBalance.Text = String.Format(App.AmtFormat, CurrentAcc.AccBalance);
                                    if (check)
                                    {
                                        transactionList.Insert(0, _Transaction);
                                    }
                                    else
                                    {
                                        transactionList.Insert(0, _Transaction);
                                        list.ItemsSource = transactionList;
                                    }
                                    if (CurrentAcc.AccBalance < 0)
                                    {
                                        lblBalance.TextColor = Color.White;
                                        lblBalance.BackgroundColor = Color.Red;
                                    }
                                    else if (CurrentAcc.AccBalance > 0)
                                    {
                                        lblBalance.TextColor = Color.Green;
                                        lblBalance.BackgroundColor = Color.Yellow;
                                    }
                                    // Only the local parameter is cleared; the caller's object is
                                    // unchanged.
                                    _trparam = null;
                                }
                                catch 
                                {
                                    // Shows a generic message and discards the exception details.
                                    // Account updates that already ran stay in place.
                                    await DisplayAlert(App._resourceApp.GetString("error"), App._resourceApp.GetString("sError"), App._resourceApp.GetString("ok"));
                                }
                            }
                        }
                        else if (_trparam.pType == 2)
                        {
                            if (currency.Id > 0)
                            {
                                resultCode = RESULT;
                                try
                                {
                                    // For type 2, TrTaype holds a TranType. A null value or id 0
                                    // falls back to TranType 1, which is loaded synchronously
                                    // through .Result.
                                    TranType TrType = (TranType)_trparam.TrTaype;
                                    if (TrType == null || TrType.Id == 0)
                                    {
                                        TrType =new SARepository<TranType>(App.Database).GetWithChildAsync(1).Result;
                                    }
                                    if (_User.Transactions.Count != 0)
                                    {
                                        check = true;
                                    }
                                    // When radio is true, the user is credited and the balance
                                    // rises. Outside basic mode the treasury gets a matching debit
                                    // and its balance rises by the same amount. For example, user
                                    // 0 and treasury 1000 with 200 added become 200 and 1200.
                                    if (_trparam.radio)
                                    {
                                        _VoucherNo = int.Parse(Settings.SERNO) + 1;
                                        Settings.SERNO = _VoucherNo.ToString();
                                        CurrentAcc.AccBalance += decimal.Parse(_trparam._Amnt);
                                        if (CurrentAcc.AccBalance > 0)
                                        {
                                            CurrentAcc.LabelColor = "Green";
                                        }
                                        else
                                        {
                                            CurrentAcc.LabelColor = "Red";
                                        }
                                        await new SARepository<Account>(App.Database).UpdateAsync(CurrentAcc);


                                        _Transaction.TranTypeId = TrType.Id;
                                        _Transaction.UserId = _User.Id;
                                        _Transaction.CurrencyId = currency.Id;
                                        _Transaction.VoucherNo = _VoucherNo;
                                        _Transaction.RealTrDate = DateTime.Now;
                                        _Transaction.Debit = 0;
                                        _Transaction.Credit = decimal.Parse(_trparam._Amnt);
                                        _Transaction.Note = _trparam._Note;
                                        _Transaction.TranDate = _trparam._TranDate;
                                        new SARepository<Transaction>(App.Database).SaveEntityAsync(_Transaction).Wait();
                                        lblBalance.Text = String.Format(App.AmtFormat, CurrentAcc.AccBalance);
                                        if (!Settings.IsBasic)
                                        {
                                            // The treasury side is written only when the treasury
                                            // user's transactions are loaded. Otherwise only the
                                            // user's row and balance change.
                                            if (_TrUser.Transactions != null)
                                            {
                                                CurrentAccTR.AccBalance += decimal.Parse(_trparam._Amnt);
                                                await new SARepository<Account>(App.Database).UpdateAsync(CurrentAccTR);

                                                _TrTr.TranTypeId = TrType.Id;
                                                _TrTr.UserId = _TrUser.Id;
                                                _TrTr.CurrencyId = currency.Id;
                                                _TrTr.VoucherNo = _VoucherNo;
                                                _TrTr.RealTrDate = DateTime.Now;
                                                _TrTr.Debit = decimal.Parse(_trparam._Amnt);
                                                _TrTr.Credit = 0;
                                                _TrTr.Note = App._resourceApp.GetString("Adding") + "(" + _User.Name + ")" + _trparam._Note;
                                                _TrTr.TranDate = _trparam._TranDate;
                                                new SARepository<Transaction>(App.Database).SaveEntityAsync(_TrTr).Wait();


                                                // The treasury label uses the balance changed in
                                                // memory. The next CheckTrBalance run may replace
                                                // it.
                                                _TrBal.Text = App._resourceApp.GetString("Treasury") + " :  " + String.Format(App.AmtFormat, CurrentAccTR.AccBalance) + " " + _Desc;
                                            }
                                        }
                                        if (check)
                                        {
                                            transactionList.Insert(0, _Transaction);
                                        }
                                        else
                                        {
                                            transactionList.Insert(0, _Transaction);
                                            list.ItemsSource = transactionList;
                                        }
                                    }
                                    else
                                    {
                                        // When radio is false, the user is debited. For example,
                                        // 500 minus 120 leaves 380. Outside basic mode the
                                        // treasury gets a matching credit and its balance falls by
                                        // the same amount.
                                        _VoucherNo = int.Parse(Settings.SERNO) + 1;
                                        Settings.SERNO = _VoucherNo.ToString();
                                        CurrentAcc.AccBalance -= decimal.Parse(_trparam._Amnt);
                                        if (CurrentAcc.AccBalance > 0)
                                        {
                                            CurrentAcc.LabelColor = "Green";
                                        }
                                        else
                                        {
                                            CurrentAcc.LabelColor = "Red";
                                        }
                                        await new SARepository<Account>(App.Database).UpdateAsync(CurrentAcc);


                                        _Transaction.TranTypeId = TrType.Id;
                                        _Transaction.UserId = _User.Id;
                                        _Transaction.CurrencyId = currency.Id;
                                        _Transaction.VoucherNo = _VoucherNo;
                                        _Transaction.RealTrDate = DateTime.Now;
                                        _Transaction.Debit = decimal.Parse(_trparam._Amnt);
                                        _Transaction.Credit = 0;
                                        _Transaction.Note = _trparam._Note;
                                        _Transaction.TranDate = _trparam._TranDate;
                                        new SARepository<Transaction>(App.Database).SaveEntityAsync(_Transaction).Wait();
                                        lblBalance.Text = String.Format(App.AmtFormat, CurrentAcc.AccBalance);
                                        if (check)
                                        {
                                            transactionList.Insert(0, _Transaction);
                                        }
                                        else
                                        {
                                            transactionList.Insert(0, _Transaction);
                                            list.ItemsSource = transactionList;
                                        }
                                        if (!Settings.IsBasic)
                                        {
                                            if (_TrUser.Transactions != null)
                                            {
                                                // Lowers the treasury balance, consistent with the
                                                // treasury balance being debits minus credits.
                                                CurrentAccTR.AccBalance -= decimal.Parse(_trparam._Amnt);
                                                await new SARepository<Account>(App.Database).UpdateAsync(CurrentAccTR);

                                                _TrTr.TranTypeId = TrType.Id;
                                                _TrTr.UserId = _TrUser.Id;
                                                _TrTr.CurrencyId = currency.Id;
                                                _TrTr.VoucherNo = _VoucherNo;
                                                _TrTr.Debit = 0;
                                                _TrTr.RealTrDate = DateTime.Now;
                                                _TrTr.Credit = decimal.Parse(_trparam._Amnt);
                                                 _TrTr.Note = App._resourceApp.GetString("Dissc") + "(" + _User.Name + ")" + _trparam._Note;
                                                _TrTr.TranDate = _trparam._TranDate;
                                                new SARepository<Transaction>(App.Database).SaveEntityAsync(_TrTr).Wait();
                                                _TrBal.Text = App._resourceApp.GetString("Treasury") + " :  " + String.Format(App.AmtFormat, CurrentAccTR.AccBalance) + " " + _Desc;
                                            }
                                        }
                                    }


                                    if (CurrentAcc.AccBalance < 0)
                                    {
                                        lblBalance.TextColor = Color.White;
                                        lblBalance.BackgroundColor = Color.Red;
                                    }
                                    else if (CurrentAcc.AccBalance > 0)
                                    {
                                        lblBalance.TextColor = Color.Green;
                                        lblBalance.BackgroundColor = Color.Yellow;
                                    }
                                    _trparam = null;
                                }
                                catch (Exception ex)
                                {
                                    error = ex;
                                    resultCode = ERROR;
                                }

                                // Only the ERROR case does anything: it shows the message of the
                                // caught exception.
                                switch (resultCode)
                                {
                                    case ERROR:
                                        await DisplayAlert(App._resourceApp.GetString("error"), error.Message, App._resourceApp.GetString("ok"));
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // The cast and the fallback type lookup run outside the inner try, so
                            // their failures go to the outer catch.
                            TranType TrType = (TranType)_trparam.TrTaype;
                            if (TrType == null || TrType.Id == 0)
                            {
                                TrType = new SARepository<TranType>(App.Database).GetWithChildAsync(1).Result;
                            }
                            if (currency.Id > 0)
                            {

                                resultCode = RESULT;
                                try
                                {
                                    if (_User.Transactions.Count != 0)
                                    {
                                        check = true;
                                    }
                                    // No-cash entries change only the user's account and row. The
                                    // treasury account is not touched in either direction.
                                    if (_trparam.radio)
                                    {
                                        _VoucherNo = int.Parse(Settings.SERNO) + 1;
                                        Settings.SERNO = _VoucherNo.ToString();
                                        CurrentAcc.AccBalance += decimal.Parse(_trparam._Amnt);
                                        if (CurrentAcc.AccBalance > 0)
                                        {
                                            CurrentAcc.LabelColor = "Green";
                                        }
                                        else
                                        {
                                            CurrentAcc.LabelColor = "Red";
                                        }
                                        await new SARepository<Account>(App.Database).UpdateAsync(CurrentAcc);

                                        _Transaction.TranTypeId = TrType.Id;
                                        _Transaction.UserId = _User.Id;
                                        _Transaction.CurrencyId = currency.Id;
                                        _Transaction.VoucherNo = _VoucherNo;
                                        _Transaction.RealTrDate = DateTime.Now;
                                        _Transaction.From = 3;//nocash//
                                        _Transaction.To = 3;
                                        _Transaction.Debit = 0;
                                        _Transaction.Credit = decimal.Parse(_trparam._Amnt);
                                        // The note gets the localized no-cash text plus "#" in
                                        // front of the user's note.
                                        _Transaction.Note = App._resourceApp.GetString("noCash") + "#" + _trparam._Note;
                                        _Transaction.TranDate = _trparam._TranDate;
                                        new SARepository<Transaction>(App.Database).SaveEntityAsync(_Transaction).Wait();
                                        lblBalance.Text = String.Format(App.AmtFormat, CurrentAcc.AccBalance);
                                        if (check)
                                        {
                                            transactionList.Insert(0, _Transaction);
                                        }
                                        else
                                        {
                                            transactionList.Insert(0, _Transaction);
                                            list.ItemsSource = transactionList;
                                        }
                                    }
                                    else
                                    {
                                        _VoucherNo = int.Parse(Settings.SERNO) + 1;
                                        Settings.SERNO = _VoucherNo.ToString();
                                        CurrentAcc.AccBalance -= decimal.Parse(_trparam._Amnt);
                                        if (CurrentAcc.AccBalance > 0)
                                        {
                                            CurrentAcc.LabelColor = "Green";
                                        }
                                        else
                                        {
                                            CurrentAcc.LabelColor = "Red";
                                        }
                                        await new SARepository<Account>(App.Database).UpdateAsync(CurrentAcc);


                                        _Transaction.TranTypeId = TrType.Id;
                                        _Transaction.UserId = _User.Id;
                                        _Transaction.CurrencyId = currency.Id;
                                        _Transaction.VoucherNo = _VoucherNo;
                                        _Transaction.RealTrDate = DateTime.Now;
                                        _Transaction.From = 3;//nocash//
                                        _Transaction.To = 3;
                                        _Transaction.Debit = decimal.Parse(_trparam._Amnt);
                                        _Transaction.Credit = 0;
                                        _Transaction.Note = App._resourceApp.GetString("noCash") + "#" + _trparam._Note;
                                        _Transaction.TranDate = _trparam._TranDate;
                                        new SARepository<Transaction>(App.Database).SaveEntityAsync(_Transaction).Wait();
                                        lblBalance.Text = String.Format(App.AmtFormat, CurrentAcc.AccBalance);
                                        if (check)
                                        {
                                            transactionList.Insert(0, _Transaction);
                                        }
                                        else
                                        {
                                            transactionList.Insert(0, _Transaction);
                                            list.ItemsSource = transactionList;
                                        }
                                    }

                                    if (CurrentAcc.AccBalance < 0)
                                    {
                                        lblBalance.TextColor = Color.White;
                                        lblBalance.BackgroundColor = Color.Red;
                                    }
                                    else if (CurrentAcc.AccBalance > 0)
                                    {
                                        lblBalance.TextColor = Color.Green;
                                        lblBalance.BackgroundColor = Color.Yellow;
                                    }
                                    _trparam = null;
                                }
                                catch (Exception ex)
                                {
                                    error = ex;
                                    resultCode = ERROR;
                                }

                                switch (resultCode)
                                {
                                    case ERROR:
                                        await DisplayAlert(App._resourceApp.GetString("error"), error.Message, App._resourceApp.GetString("ok"));
                                        break;
                                }
                            }
                        }

                        // Called after any branch once both collections are loaded, whether or not
                        // a row was posted.
                        Update(null);
                    }
                    _isBusy.IsRunning = false;
                    _isBusy.IsVisible = false;
                }

                // Hides the indicator again on the path where Settings.Check is not "NO" and the
                // block above was skipped.
                _isBusy.IsRunning = false;
                _isBusy.IsVisible = false;
            }
            catch (Exception ex)
            {
                _isBusy.IsRunning = false;
                _isBusy.IsVisible = false;
                await DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));

            }
        }


        /// <summary>
        /// Opens the help popup with argument 6. Exceptions thrown before the push returns are
        /// swallowed, and the push itself is not awaited.
        /// </summary>
        void Question_Clicked(object sender, EventArgs e)
        {
            try
            {
                PopupNavigation.Instance.PushAsync(new HelpPage(6));

            }
            catch
            {
            }
        }
    }
}
