/*
 * Checks what the first start writes to the database, and that a later start neither seeds it
 * again nor keeps stored balances that disagree with the transactions. Each test starts the app,
 * reads or edits the device's database file directly through Db(), then starts again so the app
 * meets those rows at start-up.
 */
using System;
using System.Linq;
using SmartAccount.Models;
using SmartAccount.Setting;
using Xunit;

namespace SmartAccount.Tests
{
    /// <summary>The database, the balance check and the rules they rest on.</summary>
    public class DataTests : AppTest
    {
        [Fact]
        public void FirstStartSeedsTheDatabaseOnce()
        {
            Start();
            using (var db = Db())
            {
                Assert.Equal(new[] { "USD" }, db.Table<Currency>().Select(c => c.CurName));
                Assert.Equal("USD", Settings.DefCurrency);
                Assert.Equal(new[] { "1", "2" }, db.Table<User>().OrderBy(u => u.Id).Select(u => u.Phone));
                var treasury = db.Table<Account>().Single();
                Assert.Equal((1, 1), (treasury.UserId, treasury.CurrencyId));
                Assert.Equal(6, db.Table<TranType>().Count());
                Assert.Equal(4, db.Table<UserGroup>().Count());
            }
            // A second start on the same device must find the seed and add nothing: the counts
            // stay 1, 2, 6 and 4.
            Start();
            using (var db = Db())
            {
                Assert.Equal(1, db.Table<Currency>().Count());
                Assert.Equal(2, db.Table<User>().Count());
                Assert.Equal(6, db.Table<TranType>().Count());
                Assert.Equal(4, db.Table<UserGroup>().Count());
            }
        }

        [Fact]
        public void BalanceCheckRecomputesChangedBalancesAtStart()
        {
            Start();
            using (var db = Db())
            {
                var user = new User { Name = "Ali", Phone = "777", UserGroupId = 1 };
                db.Insert(user);
                // The stored balance of 5 is wrong on purpose. Ali's entries give 100 credit minus
                // 130 debit, so the check must store -30, and the label colour turns from Black to
                // Red.
                db.Insert(new Account { UserId = user.Id, CurrencyId = 1, AccBalance = 5, LabelColor = "Black" });
                db.Insert(new Transaction { UserId = user.Id, CurrencyId = 1, Credit = 100, TranDate = DateTime.Today });
                db.Insert(new Transaction { UserId = user.Id, CurrencyId = 1, Debit = 130, TranDate = DateTime.Today });
                db.Insert(new Transaction { UserId = 1, CurrencyId = 1, Credit = 30, TranDate = DateTime.Today });
            }
            Start();
            Run("wait");
            using (var db = Db())
            {
                var ali = db.Table<Account>().Single(a => a.UserId == 3);
                Assert.Equal(-30m, ali.AccBalance);
                Assert.Equal("Red", ali.LabelColor);
                var treasury = db.Table<Account>().Single(a => a.UserId == 1);
                // User 1's single credit of 30 is expected as -30, the opposite sign to Ali's
                // rule.
                Assert.Equal(-30m, treasury.AccBalance);
            }
        }
    }
}
