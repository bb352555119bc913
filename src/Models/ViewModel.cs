/*
 * Closes a contact's balance in the default currency after two confirmations. The existing
 * transactions are netted into one closing transaction, which is linked to the currency, the user
 * and a closing-balance transaction type. Every other transaction of that user and currency is
 * then deleted. The closing type is created on first use and the Settings voucher counter is
 * advanced. An optional PDF is built from the pre-deletion transactions, and true is returned only
 * when the closing completes.
 */
using Rg.Plugins.Popup.Extensions;
using SmartAccount.Call;
using SmartAccount.Setting;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SmartAccount.Models
{
    public class ViewModel
    {

        /// <summary>
        /// obj must be a User; the first prompt reads cItem.Name before the try, so any other
        /// object fails there rather than in the error alert.
        /// </summary>
        public async static Task<bool> ItemLongPress(object obj)
        {
            bool res = false;
            string CloseBal = App._resourceApp.GetString("Closebal");

            User cItem = obj as User;
            if (await Application.Current.MainPage.DisplayAlert(CloseBal, App._resourceApp.GetString("Closebal1") + cItem.Name + App._resourceApp.GetString("Closebal2"),
                                       App._resourceApp.GetString("ok"), App._resourceApp.GetString("NO")))
            {

                try
                {
                    List<Currency> AllCurr = await new SARepository<Currency>(App.Database).GetAllAsync();
                    // If no currency has the default name, currency is null and the next line
                    // throws, which the catch below reports.
                    Currency currency = AllCurr.Find(c => c.CurName == Setting.Settings.DefCurrency);
                    List<Transaction> checkTrans = await new SARepository<Transaction>(App.Database).GetALLWhereAsync(a => a.UserId == cItem.Id && a.CurrencyId == currency.Id);
                    // Closing needs at least two transactions; with one or none the user is told
                    // there is nothing to close and false is returned.
                    if (checkTrans.Count > 1)
                    {

                        if (await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("Alert"), App._resourceApp.GetString("Closebal3") + cItem.Name,
                                       App._resourceApp.GetString("ok"), App._resourceApp.GetString("NO")))
                        {

                            TranType TT = new TranType();

                            // The type is matched by the localized Closebal text; if none exists
                            // it is inserted, and either way it is reloaded with its children so
                            // its Transactions list can be extended below.
                            List<TranType> TRT = await new SARepository<TranType>(App.Database).GetALLWhereAsync(a => a.Tran_Type == CloseBal);
                            TranType Type;
                            if (TRT.Count == 0)
                            {
                                TT.Tran_Type = CloseBal;
                                new SARepository<TranType>(App.Database).InsertWithChildAsync(TT).Wait();
                                var listRes = await new SARepository<TranType>(App.Database).GetALLWhereAsync(a => a.Tran_Type == CloseBal);
                                Type = await new SARepository<TranType>(App.Database).GetWithChildAsync(listRes[0].Id);

                            }
                            else
                            {
                                var listRes = await new SARepository<TranType>(App.Database).GetALLWhereAsync(a => a.Tran_Type == CloseBal);
                                Type = await new SARepository<TranType>(App.Database).GetWithChildAsync(listRes[0].Id);
                            }


                            // Net is credits minus debits: credits 500 and debits 200 give 300,
                            // posted as a credit of 300, while credits 100 and debits 250 give
                            // -150, posted as a debit of 150.
                            Decimal TrAmnt = checkTrans.Sum(item => item.Credit) - checkTrans.Sum(item => item.Debit);
                            Transaction _Transaction = new Transaction();
                            // int.Parse throws on a non-numeric SERNO, and the catch reports it.
                            int _VoucherNo = int.Parse(Settings.SERNO) + 1;

                            User user = await new SARepository<User>(App.Database).GetWithChildAsync(cItem.Id);

                            Currency curr = await new SARepository<Currency>(App.Database).GetWithChildAsync(currency.Id);
                            // The new voucher number is saved before the insert, so a later
                            // failure still uses it up.
                            Settings.SERNO = _VoucherNo.ToString();


                            // A zero net falls to the else branch and posts a debit of 0.
                            if (TrAmnt > 0)
                            {

                                _Transaction.VoucherNo = _VoucherNo;
                                _Transaction.From = 3;
                                _Transaction.To = 3;

                                _Transaction.RealTrDate = System.DateTime.Now;
                                _Transaction.Credit = TrAmnt;
                                _Transaction.Debit = 0;
                                _Transaction.Note = CloseBal + " - " + System.DateTime.Now.ToString();
                                _Transaction.TranDate = System.DateTime.Now;
                                // The insert is waited on so the row exists and has its Id before
                                // it is added to the currency and user child lists.
                                new SARepository<Transaction>(App.Database).InsertWithChildAsync(_Transaction).Wait();
                                curr.Transactions.Add(_Transaction);
                                await new SARepository<Currency>(App.Database).UpdateWithChildAsync(curr);
                                user.Transactions.Add(_Transaction);
                                await new SARepository<User>(App.Database).UpdateWithChildAsync(user);


                            }
                            else
                            {
                                // Turns the negative net into a positive debit amount.
                                TrAmnt = TrAmnt * -1;

                                _Transaction.VoucherNo = _VoucherNo;

                                _Transaction.RealTrDate = System.DateTime.Now;
                                _Transaction.Credit = 0;
                                _Transaction.Debit = TrAmnt;
                                _Transaction.Note = CloseBal + " - " + System.DateTime.Now.ToString();
                                _Transaction.TranDate = System.DateTime.Now;
                                new SARepository<Transaction>(App.Database).InsertWithChildAsync(_Transaction).Wait();
                                curr.Transactions.Add(_Transaction);
                                await new SARepository<Currency>(App.Database).UpdateWithChildAsync(curr);
                                user.Transactions.Add(_Transaction);
                                await new SARepository<User>(App.Database).UpdateWithChildAsync(user);

                            }

                            // Linking to the type follows both branches, so the closing entry
                            // joins the type whichever side it was posted on.
                            Type.Transactions.Add(_Transaction);
                            await new SARepository<TranType>(App.Database).UpdateWithChildAsync(Type);

                            // Old rows are deleted only after the closing entry is stored; the
                            // closing entry itself is kept by its Id.
                            var closingId = _Transaction.Id;
                            await new SARepository<Transaction>(App.Database).DelEntyAsync(tr => tr.UserId == cItem.Id && tr.CurrencyId == currency.Id && tr.Id != closingId);


                            await Application.Current.MainPage.DisplayAlert(CloseBal, App._resourceApp.GetString("Success"),
                                     App._resourceApp.GetString("ok"));

                            if (await Application.Current.MainPage.DisplayAlert("PDF Copy ", App._resourceApp.GetString("Closebal4"),
                                     App._resourceApp.GetString("ok"), App._resourceApp.GetString("NO")))
                            {


                                Account CurrentAcc = await new SARepository<Account>(App.Database).GetAsync(a => a.UserId == cItem.Id && a.CurrencyId == currency.Id);

                                // checkTrans was loaded before the deletion, so the PDF lists the
                                // old transactions sorted by TranDate, not the closing entry.
                                ObservableCollection<Transaction> trr = new ObservableCollection<Transaction>(checkTrans);
                                IOrderedEnumerable<Transaction> lst = trr.OrderBy(a => a.TranDate);
                                Company_INFO cmp = await new SARepository<Company_INFO>(App.Database).GetAsync(a => a.Id == 1);
                                List<object> PrintList = new List<object>() { user, lst.ToList(), CurrentAcc, currency.Desc, cmp };



                                // The name joins the current time to the hour with the user's name
                                // between # signs, so two closings for one user within the same
                                // hour get the same name.
                                String PdfName = DateTime.Now.ToString("yyyyMMddHH") + "Close bal.#" + user.Name + "#.pdf";

                                DependencyService.Get<IFontPath>().GetFontPath(PrintList, PdfName);

                            }

                            MessagingCenter.Unsubscribe<App>(Application.Current, "Delete");


                            // Check is reset and res set only on this full success path; declining
                            // the second prompt also returns false.
                            Settings.Check = "NO";
                            res = true;
                        }

                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert(CloseBal, App._resourceApp.GetString("Closebal5"),
                                        App._resourceApp.GetString("ok"));
                    }

                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
                }

            }

            return res;
        }
    }

}
