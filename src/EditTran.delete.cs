/*
 * Deletes the transaction bound to the edit popup after the user confirms. Before deleting, it
 * checks that the entered amount still matches the stored amount in `oldTransaction`. It then
 * reverses the transaction's effect on `_Account`, and for most transactions also removes the
 * paired entry with the same VoucherNo and reverses the effect on `_TrAccount`. Afterwards it
 * removes any voucher image and reminder, calls `OnEditedDone` and closes the popup.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SmartAccount.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAccount
{
    public partial class EditTran : PopupPage
    {
        /// <summary>
        /// If the user declines, nothing is deleted, but `OnEditedDone` still runs and the popup
        /// still closes. If a refusal branch returns early, the popup stays open.
        /// </summary>
        private async void DelBtn_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                var sure = await DisplayAlert(App._resourceApp.GetString("Deltran"), App._resourceApp.GetString("rySure"),App._resourceApp.GetString("ok"),App._resourceApp.GetString("NO"));
                if(sure)
                {
                    // The side with a zero amount chooses the branch: Credit 0 means a debit
                    // entry, and Debit 0 means a credit entry. If both are non-zero, no balance is
                    // changed, but the image and reminder cleanup further down still runs.
                    var Tr = (Transaction)BindingContext;
                    if (Tr.Credit == 0)
                    {
                        // When To and From both equal 3, only `_Account` is adjusted, and no
                        // paired entry is looked up.
                        if(Tr.To == 3 && Tr.From == 3)
                        {
                            // A mismatch means the amount field differs from the stored amount.
                            // Deletion is refused: a note is shown, focus returns to the debit
                            // amount, and `Settings.Check` becomes "OK". The method returns
                            // without closing the popup.
                            if (oldTransaction != Tr.Debit)
                            {
                                OnEditedDone();
                                await DisplayAlert(App._resourceApp.GetString("Deltran"), App._resourceApp.GetString("delNote"), App._resourceApp.GetString("ok"));
                                _AmntD.Focus();
                                Setting.Settings.Check = "OK";
                                return;
                            }
                            else
                            {
                                // Deleting a debit adds its amount back. For example, a balance of
                                // 500 with a debit of 200 becomes 700. The colour is set from the
                                // new balance before the account is saved.
                                _Account.AccBalance += Tr.Debit;
                                new SARepository<Transaction>(App.Database).DelAsync(Tr).Wait();
                                // The comparison is strict, so a balance of exactly 0 is shown in
                                // Red.
                                if (_Account.AccBalance > 0)
                                    _Account.LabelColor = "Green";
                                else
                                    _Account.LabelColor = "Red";

                                await new SARepository<Account>(App.Database).UpdateAsync(_Account);
                            }

                        }
                        else
                        {
                            if (oldTransaction != Tr.Debit)
                            {
                                OnEditedDone();
                                await DisplayAlert(App._resourceApp.GetString("Deltran"), App._resourceApp.GetString("delNote"), App._resourceApp.GetString("ok"));
                                _AmntD.Focus();
                                Setting.Settings.Check = "OK";
                                return;
                            }
                            else
                            {
                                // The paired entry shares the VoucherNo and has Debit 0, which
                                // makes it the other side of the same voucher. If it is missing,
                                // only `_Account` is reversed.
                                var trans = await new SARepository<Transaction>(App.Database).GetAsync(T => T.VoucherNo == Tr.VoucherNo && T.Debit == 0);
                                if(trans != null)
                                {
                                    await new SARepository<Transaction>(App.Database).DelAsync(trans);
                                    if (Setting.Settings.IsBasic)
                                    {
                                        // In basic mode, the counter account is fetched again as
                                        // the account with the current CurrId and UserId 1.
                                        // Otherwise, the `_TrAccount` already held by the page is
                                        // used.
                                        _TrAccount = await new SARepository<Account>(App.Database).GetAsync(a => a.CurrencyId == CurrId && a.UserId == 1);
                                    }
                                    // The counter account also gets the debit amount added to its
                                    // balance, and it is saved before `_Account`.
                                    _TrAccount.AccBalance += Tr.Debit;
                                    await new SARepository<Account>(App.Database).UpdateAsync(_TrAccount);
                                }
                                _Account.AccBalance += Tr.Debit;
                                new SARepository<Transaction>(App.Database).DelAsync(Tr).Wait();
                                if (_Account.AccBalance > 0)
                                    _Account.LabelColor = "Green";
                                else
                                    _Account.LabelColor = "Red";

                                await new SARepository<Account>(App.Database).UpdateAsync(_Account);
                            }
                        }                       
                    }
                    else if(Tr.Debit == 0)
                    {
                        if(Tr.To == 3 && Tr.From == 3)
                        {
                            if(oldTransaction != Tr.Credit)
                            {
                                OnEditedDone();
                                await DisplayAlert(App._resourceApp.GetString("Deltran"), App._resourceApp.GetString("delNote"), App._resourceApp.GetString("ok"));
                                _AmntC.Focus();
                                Setting.Settings.Check = "OK";
                                return;
                            }
                            else
                            {
                                // Deleting a credit subtracts its amount. For example, a balance
                                // of 100 with a credit of 150 becomes -50, which is shown in Red.
                                _Account.AccBalance -= Tr.Credit;
                                new SARepository<Transaction>(App.Database).DelAsync(Tr).Wait();
                                if (_Account.AccBalance > 0)
                                    _Account.LabelColor = "Green";
                                else
                                    _Account.LabelColor = "Red";
                                await new SARepository<Account>(App.Database).UpdateAsync(_Account);
                            }
                            
                        }
                        else
                        {
                            if (oldTransaction != Tr.Credit)
                            {
                                OnEditedDone();
                                await DisplayAlert(App._resourceApp.GetString("Deltran"), App._resourceApp.GetString("delNote"), App._resourceApp.GetString("ok"));
                                _AmntC.Focus();
                                Setting.Settings.Check = "OK";
                                return;
                            }
                            else
                            {
                                // This mirrors the debit path. The paired entry is the one with
                                // the same VoucherNo whose Credit is 0.
                                var trans = await new SARepository<Transaction>(App.Database).GetAsync(T => T.VoucherNo == Tr.VoucherNo && T.Credit == 0);
                                if(trans != null)
                                {
                                    await new SARepository<Transaction>(App.Database).DelAsync(trans);

                                    if (Setting.Settings.IsBasic)
                                    {
                                        _TrAccount = await new SARepository<Account>(App.Database).GetAsync(a => a.CurrencyId == CurrId && a.UserId == 1);
                                    }
                                    // The credit amount is subtracted from the counter account as
                                    // well, and that account is saved first.
                                    _TrAccount.AccBalance -= Tr.Credit;
                                    await new SARepository<Account>(App.Database).UpdateAsync(_TrAccount);
                                }
                                _Account.AccBalance -= Tr.Credit;
                                await new SARepository<Transaction>(App.Database).DelAsync(Tr);

                                if (_Account.AccBalance > 0)
                                    _Account.LabelColor = "Green";
                                else
                                    _Account.LabelColor = "Red";

                                await new SARepository<Account>(App.Database).UpdateAsync(_Account);
                            }
                        }                        
                    }

                    // The attached image is stored under the voucher number plus ".jpg", at a path
                    // given by the platform helper. It is deleted only if it exists.
                    string path = DependencyService.Get<ISALocHelper>().GetPath(TR.VoucherNo + ".jpg");
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                       
                    // A reminder is keyed by the voucher number, so any reminder for this voucher
                    // is removed along with the transaction.
                    var R = await new SARepository<TReminder>(App.Database).GetAsync(a => a.Id == TR.VoucherNo);
                       if(R != null)
                            {
                                await new SARepository<TReminder>(App.Database).DelAsync(R);
                            }                       

                    // Resetting `oldTransaction` and setting `deleted` to "OK" records that the
                    // deletion finished. This happens before `OnEditedDone` runs.
                    oldTransaction = 0;
                    deleted = "OK";
                    Tr = null;
                }
                OnEditedDone();
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            }
            catch (Exception ex)
            {
                // Any exception is shown by its message on the main page. The popup is not closed
                // in that case, and changes saved before the failure stay in place.
                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }
    }
}
