/*
 * Recomputes stored account balances from transaction history and writes back only the accounts
 * whose balance changed. CheckBalance covers every currency and user, while CheckBalanceExcel
 * limits the work to one currency and a given set of users plus user 1. Both apply one rule: the
 * balance is total credit minus total debit, negated for user 1, and for other users the label
 * colour follows the sign. Both swallow every exception, so a failure leaves later accounts
 * unchecked without any report.
 */
using SmartAccount.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SmartAccount.Services
{
    public class CheckBalances
    {
        /// <summary>
        /// Loads all transactions, users and currencies, then visits each currency-user pair that
        /// has an account. The transaction load is started first and awaited after the other two.
        /// </summary>
        public static async Task CheckBalance()
        {
            try
            {
                var trans =  new SARepository<Transaction>(App.Database).GetAllAsync();
                List <User > users= await new SARepository<User>(App.Database).GetAllAsync();
                List<Currency> Currency = await new SARepository<Currency>(App.Database).GetAllAsync();
                var Trans= await trans;

                if (Currency != null && users!=null&&Trans!=null)
                {
                    foreach (var Cur in Currency)
                    {
                        foreach (var user in users)
                        {
                            // Sign flip for user 1: credits of 500 and debits of 200 give 300 for
                            // other users but -300 for user 1.
                            int t = 1;
                            if (user.Id == 1)
                                t = -1;
                            var acc = await new SARepository<Account>(App.Database).GetAsync(a => a.CurrencyId == Cur.Id && a.UserId == user.Id);
                            if (acc != null)
                            {
                                var trans1 = from tran in Trans where tran.CurrencyId == Cur.Id && tran.UserId == user.Id select tran;
                                // Pairs with no transactions keep their stored balance; it is not
                                // reset to zero.
                                if (trans1 != null)
                                    if (trans1.Count() > 0)
                                    {
                                        var bl = t * (trans1.Sum(item => item.Credit) -
                                           trans1.Sum(item => item.Debit));

                                        // Writes only on change. For users other than 1, the
                                        // colour is Green above zero and Red at zero or below;
                                        // user 1's colour is left untouched.
                                        if (bl != acc.AccBalance)
                                        {
                                            { acc.AccBalance = bl; if (t== 1) { if (acc.AccBalance > 0) acc.LabelColor = "Green"; else acc.LabelColor = "Red"; } await new SARepository<Account>(App.Database).UpdateAsync(acc); }
                                        }
                                    }

                            }
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Same recomputation, restricted to one currency. User 1 is appended to the caller's own
        /// list, so that list is changed after the call. A null or empty list returns at once. With
        /// the default CurrencyId of 0, the query still runs but nothing is updated.
        /// </summary>
        public static async Task CheckBalanceExcel(List<int> usersId,int CurrencyId=0)
        {
            try
            {
                if (usersId != null && usersId.Count() > 0 )
                    usersId.Add(1);
                else
                    return;
                var trans = await new SARepository<Transaction>(App.Database).GetALLWhereAsync(u=>usersId.Contains(u.UserId) && u.CurrencyId == CurrencyId);
                if (trans !=null && trans.Count()>0&&CurrencyId> 0)
                {
                    foreach (var id in usersId)
                    {
                        int t = 1;
                        if (id == 1)
                            t = -1;
                        var acc = new SARepository<Account>(App.Database).GetAsync(a => a.CurrencyId == CurrencyId && a.UserId ==id);
                        var account = await acc;
                        if (account != null)
                        {
                            // Filters the already-loaded rows in memory. An id listed twice,
                            // including a 1 that was already present, is processed again.
                            var trans1 = from tran in trans where tran.UserId == id select tran;
                            if (trans1 != null && trans1.Count() > 0)
                            {
                                // Same sign rule as CheckBalance: user 1 stores debits minus
                                // credits.
                                var bl = t * (trans1.Sum(item => item.Credit) -trans1.Sum(item => item.Debit));
                                        if (bl != account.AccBalance)
                                        {
                                            account.AccBalance = bl; 
                                            if (t == 1) 
                                            { 
                                                if (account.AccBalance > 0) 
                                                    account.LabelColor = "Green"; 
                                                else 
                                                    account.LabelColor = "Red"; 
                                            } 
                                            await new SARepository<Account>(App.Database).UpdateAsync(account);
                                        }
                                    }
                        }
                    }
                }
            }
            catch { }
        }
    }
}
