/*
 * Opens a SQLite async connection at the given path, creates every table by blocking on each async
 * call, and on first run writes the setup flags and seeds a default currency, two users, an
 * account, transaction types and user groups. Any failure in these steps is caught and shown as an
 * alert on the main page instead of being thrown.
 */
using System;
using System.Collections.Generic;
using SmartAccount.Models;
using SmartAccount.Setting;
using static Xamarin.Forms.Application;

namespace SmartAccount
{
    public class SmartAccountDB
    {
        #region Variables
        /// <summary>
        /// Readonly and public, so repositories built on this object run their queries through this
        /// single connection.
        /// </summary>
        public readonly SQLite.SQLiteAsyncConnection database;
        #endregion
        public SmartAccountDB(string dbpath)
        {
            try
            {
                database = new SQLite.SQLiteAsyncConnection(dbpath);
                // Runs only after the connection is assigned, because every step of _init uses it.
                _init();
            }
            catch (Exception ex)
            {
                // If the connection constructor threw, database stays null even though
                // construction completes.
                Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }


        private void _init()
        {
            try
            {
                // Each Wait blocks until that table exists, so later tables and the seeding below
                // find them in place; failures arrive wrapped in an AggregateException.
                database.CreateTableAsync<Currency>().Wait();
                database.CreateTableAsync<UserGroup>().Wait();
                database.CreateTableAsync<Region>().Wait();
                database.CreateTableAsync<User>().Wait();
                database.CreateTableAsync<Account>().Wait();
                database.CreateTableAsync<TranType>().Wait();
                database.CreateTableAsync<Transaction>().Wait();
                database.CreateTableAsync<OrderDetails>().Wait();
                database.CreateTableAsync<TReminder>().Wait();
                database.CreateTableAsync<Company_INFO>().Wait();
                database.CreateTableAsync<FTxtEnterd>().Wait();

                // The flags are written before InitTr runs, so they stay set even if seeding fails
                // partway.
                if (!Settings.IsFirstLogin)
                {
                    Settings._Basic = "OK";
                    Settings.NoPass = "OK";
                    Settings._FirstLogin = "OK";
                    InitTr();
                }

            }
            catch (Exception ex)
            {
                Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }
        private void InitTr()
        {
            try
            {
                Settings.DefCurrency = "USD";
                var DefCur = new Currency { CurName = "USD", Desc = App._resourceApp.GetString("USD") };
                // A newly built entity's Id is passed, and SaveWithChildAsync inserts whenever
                // that value is 0.
                new SARepository<Currency>(App.Database).SaveWithChildAsync(DefCur.Id, DefCur).Wait();


                var Tres = new User { Name = App._resourceApp.GetString("Treasury"), Phone = "1" };
                new SARepository<User>(App.Database).SaveWithChildAsync(Tres.Id, Tres).Wait();

                var Eqb = new User { Name = App._resourceApp.GetString("eqCapital"), Phone = "2" };
                new SARepository<User>(App.Database).SaveWithChildAsync(Eqb.Id, Eqb).Wait();

                // The account is inserted with no currency or user; those links are set by the two
                // updates below.
                var Nacc = new Account
                {
                    AccOpenDate = DateTime.Now.ToString(App.RepTFormat),
                    LabelColor = "Red",
                };
                new SARepository<Account>(App.Database).SaveWithChildAsync(Nacc.Id, Nacc).Wait();
                // UpdateWithChildrenAsync writes the one-to-many link from each parent, so Nacc is
                // tied to the default currency and the treasury user once both updates finish.
                DefCur.Accounts = new List<Account> { Nacc };
                new SARepository<Currency>(App.Database).UpdateWithChildAsync(DefCur).Wait();
                Tres.Accounts = new List<Account> { Nacc };
                new SARepository<User>(App.Database).UpdateWithChildAsync(Tres).Wait();

                var cash = new TranType { Tran_Type = App._resourceApp.GetString("Expenses") };
                var Debt = new TranType { Tran_Type = App._resourceApp.GetString("debts") };
                var Bill = new TranType { Tran_Type = App._resourceApp.GetString("Bill") };
                var Inv = new TranType { Tran_Type = App._resourceApp.GetString("Pinvoice") };
                var CE = new TranType { Tran_Type = App._resourceApp.GetString("CASH") };
                var Gen = new TranType { Tran_Type = App._resourceApp.GetString("General") };
                // Saved one at a time and in this order, so the types receive ascending Ids in the
                // same sequence.
                new SARepository<TranType>(App.Database).SaveWithChildAsync(cash.Id, cash).Wait();
                new SARepository<TranType>(App.Database).SaveWithChildAsync(Debt.Id, Debt).Wait();
                new SARepository<TranType>(App.Database).SaveWithChildAsync(Bill.Id, Bill).Wait();
                new SARepository<TranType>(App.Database).SaveWithChildAsync(Inv.Id, Inv).Wait();
                new SARepository<TranType>(App.Database).SaveWithChildAsync(CE.Id, CE).Wait();
                new SARepository<TranType>(App.Database).SaveWithChildAsync(Gen.Id, Gen).Wait();

                var Cust = new UserGroup { Name = App._resourceApp.GetString("Cust") };
                var late = new UserGroup { Name = App._resourceApp.GetString("Frnds") };
                var Sup = new UserGroup { Name = App._resourceApp.GetString("Sup") };
                var gen = new UserGroup { Name = App._resourceApp.GetString("General") };
                // The groups are inserted in the same one-by-one way, in the order they are
                // declared above.
                new SARepository<UserGroup>(App.Database).SaveWithChildAsync(Cust.Id, Cust).Wait();
                new SARepository<UserGroup>(App.Database).SaveWithChildAsync(late.Id, late).Wait();
                new SARepository<UserGroup>(App.Database).SaveWithChildAsync(Sup.Id, Sup).Wait();
                new SARepository<UserGroup>(App.Database).SaveWithChildAsync(gen.Id, gen).Wait();
            }
            catch (Exception ex)
            {
                // An error stops the remaining seed steps; rows already inserted stay in the
                // database.
                Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }
    }

}
