/*
 * Saves the edits made in a transaction popup. It checks the entered amount, writes the bound
 * transaction back to the database, shifts account balances by the change in amount and keeps the
 * related records in step. The handler picks a branch by which side is zero (Credit first, then
 * Debit) and by whether To and From both equal 3. The other branches also update the matching
 * counter-entry that has the same voucher number, and that entry's account. Fields such as
 * oldTransaction, _Account, _TrAccount, _TrType and getReminder belong to the rest of the partial
 * class and must be set before this runs.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SmartAccount.Models;
using Rg.Plugins;
using Rg.Plugins.Popup.Services;

namespace SmartAccount
{
    public partial class EditTran : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// As an async void event handler, every failure lands in the catch below, including a
        /// FormatException from decimal.Parse on non-numeric text.
        /// </summary>
        private async void OnUpdate_Clicked(object sender, EventArgs e)
        {
          
            try
            {
                Transaction transaction = BindingContext as Transaction;
               
                // A Credit of zero marks a debit entry. If both Credit and Debit are non-zero,
                // neither branch runs and only the common save and type update below happen.
                if (transaction.Credit == 0)
                {
                    // When To and From both equal 3, only _Account is adjusted and no
                    // counter-entry is looked up.
                    if (transaction.To == 3 && transaction.From == 3)
                    {
                        // An empty or zero amount aborts the edit: it is closed, the user is
                        // alerted, focus returns to the amount box and Settings.Check is set to
                        // "OK" before returning without saving anything.
                        if (string.IsNullOrEmpty(_AmntD.Text) || decimal.Parse(_AmntD.Text) == 0)
                        {
                            OnEditedDone();

                            await DisplayAlert(App._resourceApp.GetString("Amount"), App._resourceApp.GetString("enAmount"), App._resourceApp.GetString("ok"));

                            _AmntD.Focus();
                            Setting.Settings.Check = "OK";
                            return;
                        }
                        transaction.TranDate = _TranDate;
                        Get_PIC();
                        // The balance moves by the difference between the new debit and
                        // oldTransaction. For example, old 100 and new 150 give AccBalance -= 50,
                        // while new 80 gives AccBalance += 20.
                        _Account.AccBalance -= transaction.Debit - oldTransaction;
                        // Strictly positive balances are shown green; zero and negative balances
                        // are red.
                        if (_Account.AccBalance > 0)
                            _Account.LabelColor = "Green";
                        else
                            _Account.LabelColor = "Red";
                        await new SARepository<Models.Account>(App.Database).UpdateAsync(_Account);
                        // Removes the noCash text followed by "#" from the stored note and puts
                        // the noCash text in brackets in front. The result fills the note box and
                        // becomes the start of the reminder text.
                        _Note.Text = "(" + App._resourceApp.GetString("noCash") + ")" + transaction.Note.Replace(App._resourceApp.GetString("noCash") + "#", "");
                        var STr = _Note.Text + "(" + App._resourceApp.GetString("Debit") +
                           " : " + transaction.Debit + ")";
                        // A reminder is saved only when getReminder exists. Its Id and date come
                        // from getReminder, and its note adds the debit amount in brackets.
                        if (getReminder != null)
                       {
                            await new SARepository<TReminder>(App.Database).SaveEntityAsync(new TReminder()
                            {
                                    Id = getReminder.VNO,
                                    Date = getReminder._TranDate,
                                    Note = STr,
                                    AccName = _User.Name,
                            });
                            // On iOS the platform helper's TReminder is called after the reminder
                            // is saved; other platforms make no call here.
                            if (Device.RuntimePlatform == "iOS")
                                DependencyService.Get<ISALocHelper>().TReminder();
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(_AmntD.Text) || decimal.Parse(_AmntD.Text) == 0)
                        {
                            OnEditedDone();
                            await DisplayAlert(App._resourceApp.GetString("Amount"), App._resourceApp.GetString("enAmount"), App._resourceApp.GetString("ok"));

                            _AmntD.Focus();
                            Setting.Settings.Check = "OK";
                            return;
                        }
                        // Outside Basic mode, the increase over oldTransaction may not exceed
                        // _TrAccount's balance. For example, old 100, new 250 and a balance of 120
                        // give 150 > 120, so the edit is refused with the same abort steps as an
                        // empty amount.
                        if (!Setting.Settings.IsBasic && decimal.Parse(_AmntD.Text) - oldTransaction > _TrAccount.AccBalance)
                        {
                            OnEditedDone();
                            await DisplayAlert(App._resourceApp.GetString("Bal"), App._resourceApp.GetString("Boxbal"), App._resourceApp.GetString("ok"));
                          
                            _AmntD.Focus();
                            Setting.Settings.Check = "OK";
                            return;
                        }
                        transaction.TranDate = _TranDate;

                        // Finds the opposite-side entry of the same voucher (the one with Debit
                        // zero). The new debit goes into its Credit, and it takes the same date
                        // and a note prefixed with the Dissc text and the user's name.
                        Transaction tr = await new SARepository<Transaction>(App.Database).GetAsync(T => T.VoucherNo == transaction.VoucherNo && T.Debit == 0);
                        if (tr != null)
                        {
                            tr.VoucherNo = transaction.VoucherNo;
                            tr.Debit = 0;
                            tr.Credit = transaction.Debit;
                            tr.Note = App._resourceApp.GetString("Dissc") + "(" + _User.Name + ")" + transaction.Note;
                            tr.TranDate = _TranDate;
                            await new SARepository<Transaction>(App.Database).UpdateAsync(tr);

                            if (Setting.Settings.IsBasic)
                            {
                                // In Basic mode, _TrAccount is reloaded as the account with the
                                // current CurrId and UserId 1 before its balance changes.
                                _TrAccount = await new SARepository<Models.Account>(App.Database).GetAsync(a => a.CurrencyId == CurrId && a.UserId == 1);
                            }
                            // The counter account shifts by the same difference as _Account, so
                            // both balances move together. This happens only when the
                            // counter-entry was found.
                            _TrAccount.AccBalance -= transaction.Debit - oldTransaction;
                            await new SARepository<Models.Account>(App.Database).UpdateAsync(_TrAccount);
                        }
                        Get_PIC();
                        _Account.AccBalance -= transaction.Debit - oldTransaction;
                        if (_Account.AccBalance > 0)
                            _Account.LabelColor = "Green";
                        else
                            _Account.LabelColor = "Red"; 
                        var STr = transaction.Note + "(" + App._resourceApp.GetString("Debit") +
                            " : " + transaction.Debit + ")";
                        if (getReminder != null)
                        {
                            await new SARepository<TReminder>(App.Database).SaveEntityAsync(new TReminder()
                            {
                                    Id = getReminder.VNO,
                                    Date = getReminder._TranDate,
                                    Note = STr,
                                    AccName = _User.Name,
                            });
                            
                            if (Device.RuntimePlatform == "iOS")
                                DependencyService.Get<ISALocHelper>().TReminder();
                        }
                        // In this branch _Account is saved after the reminder; the To/From 3
                        // branch saves it before the note and reminder.
                        await new SARepository<Models.Account>(App.Database).UpdateAsync(_Account);
                    }
                }
                else if (transaction.Debit == 0)
                {
                    // Credit-side entries follow the debit logic with the sign of the difference
                    // reversed.
                    if (transaction.To == 3 && transaction.From == 3)
                    {
                        if (string.IsNullOrEmpty(_AmntC.Text) || decimal.Parse(_AmntC.Text) == 0)
                        {
                            OnEditedDone();
                        
                            await DisplayAlert(App._resourceApp.GetString("Amount"), App._resourceApp.GetString("enAmount"), App._resourceApp.GetString("ok"));

                            _AmntC.Focus();
                            Setting.Settings.Check = "OK";
                            return;
                        }
                        transaction.TranDate = _TranDate;
                        Get_PIC();

                        // For example, old 100 and new credit 150 give AccBalance -= -50, so the
                        // balance rises by 50.
                        _Account.AccBalance -= oldTransaction - transaction.Credit;
                        if (_Account.AccBalance > 0)
                            _Account.LabelColor = "Green";
                        else
                            _Account.LabelColor = "Red"; 
                        await new SARepository<Models.Account>(App.Database).UpdateAsync(_Account);
                        _Note.Text = "(" + App._resourceApp.GetString("noCash") + ")" + transaction.Note.Replace(App._resourceApp.GetString("noCash") + "#", "");
                        var STr = _Note.Text + "(" + App._resourceApp.GetString("Credit") +
                           " : " + transaction.Credit + ")";
                        if (getReminder != null)
                        {
                            await new SARepository<TReminder>(App.Database).SaveEntityAsync(new TReminder()
                            {
                                    Id = getReminder.VNO,
                                    Date = getReminder._TranDate,
                                    Note = STr,
                                    AccName = _User.Name,
                            });
                            if (Device.RuntimePlatform == "iOS")
                                DependencyService.Get<ISALocHelper>().TReminder();
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(_AmntC.Text) || decimal.Parse(_AmntC.Text) == 0)
                        {
                            OnEditedDone();
                            await DisplayAlert(App._resourceApp.GetString("Amount"), App._resourceApp.GetString("enAmount"), App._resourceApp.GetString("ok"));
                          
                            _AmntC.Focus();
                            Setting.Settings.Check = "OK";
                            return;
                        }
                        transaction.TranDate = _TranDate;

                        // This is the same counter-entry lookup as on the debit side, but for the
                        // entry whose Credit is zero, and it is waited on through Result. The new
                        // credit goes into its Debit, and its note is prefixed with the Adding
                        // text.
                        Transaction tr = new SARepository<Transaction>(App.Database).GetAsync(T => T.VoucherNo == transaction.VoucherNo && T.Credit == 0).Result;
                        if (tr != null)
                        {
                            tr.VoucherNo = transaction.VoucherNo;
                            tr.Debit = transaction.Credit;
                            tr.Credit = 0;
                            tr.Note = App._resourceApp.GetString("Adding") + "(" + _User.Name + ")" + transaction.Note;

                            tr.TranDate = _TranDate;
                            await new SARepository<Transaction>(App.Database).UpdateAsync(tr);
                            if (Setting.Settings.IsBasic)
                            {
                                _TrAccount = await new SARepository<Models.Account>(App.Database).GetAsync(a => a.CurrencyId == CurrId && a.UserId == 1);
                            }
                            _TrAccount.AccBalance -= oldTransaction - transaction.Credit;
                            await new SARepository<Models.Account>(App.Database).UpdateAsync(_TrAccount);
                        }
                       
                        Get_PIC();

                        _Account.AccBalance -= oldTransaction - transaction.Credit;
                        if (_Account.AccBalance > 0)
                            _Account.LabelColor = "Green";
                        else
                            _Account.LabelColor = "Red"; 
                        var STr = transaction.Note + "(" + App._resourceApp.GetString("Credit") +
                            " : " + transaction.Credit + ")";
                        if (getReminder != null)
                        {
                            await new SARepository<TReminder>(App.Database).SaveEntityAsync(new TReminder()
                            {
                                    Id = getReminder.VNO,
                                    Date = getReminder._TranDate,
                                    Note = STr,
                                    AccName = _User.Name,
                            });
                            
                            if (Device.RuntimePlatform == "iOS")
                                DependencyService.Get<ISALocHelper>().TReminder();
                        }
                        await new SARepository<Models.Account>(App.Database).UpdateAsync(_Account);
                    }
                }
                // The bound transaction is saved here for both branches, after the balance,
                // counter-entry and reminder updates.
                await new SARepository<Transaction>(App.Database).UpdateAsync(transaction);
                // When a type is chosen, the transaction is removed from the previous type's child
                // list (_TrType) and added to the type loaded by TrType.Id. Each type is saved
                // with its children.
                if (pickOfUType.SelectedIndex != -1)
                {
                    if (_TrType != null)
                    {
                        _TrType.Transactions.Remove(transaction);
                        await new SARepository<TranType>(App.Database).UpdateWithChildAsync(_TrType);
                    }

                    TranType MTypeToEdit = await new SARepository<TranType>(App.Database).GetWithChildAsync(TrType.Id);
                    if (MTypeToEdit != null)
                    {
                        MTypeToEdit.Transactions.Add(transaction);
                        await new SARepository<TranType>(App.Database).UpdateWithChildAsync(MTypeToEdit);
                    }
                }

                // oldTransaction is reset only after a successful save; the abort paths return
                // before this point and leave it unchanged.
                oldTransaction = 0;
             
                this.OnEditedDone();

                // Closes the popup. If an exception is thrown, this step is skipped and the popup
                // stays open.
                await PopupNavigation.Instance.PopAsync();
                transaction = null;
            }
            catch (Exception ex)
            {
                // Errors are shown through the main page with the exception message, not through
                // this popup.
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }
    }
}
