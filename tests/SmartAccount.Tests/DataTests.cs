using System;
using System.Collections.Generic;
using System.Linq;
using SmartAccount.Models;
using SmartAccount.Sender;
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
                Assert.Equal(-30m, treasury.AccBalance);
            }
        }

        [Fact]
        public void RelationsSaveLoadDetachAndDeleteThroughTheRepository()
        {
            Start();
            var users = new SARepository<User>(App.Database);
            var user = new User { Name = "Sara", Phone = "555" };
            users.InsertWithChildAsync(user).Wait();
            var accounts = new SARepository<Account>(App.Database);
            var account = new Account { AccOpenDate = "2024-01-01" };
            accounts.InsertWithChildAsync(account).Wait();
            user.Accounts = new List<Account> { account };
            users.UpdateWithChildAsync(user).Wait();

            var loaded = users.GetWithChildAsync(user.Id).Result;
            Assert.Equal(account.Id, loaded.Accounts.Single().Id);
            Assert.Same(loaded, loaded.Accounts[0].User);

            loaded.Accounts = null;
            users.UpdateWithChildAsync(loaded).Wait();
            Assert.Empty(users.GetWithChildAsync(user.Id).Result.Accounts);
            Assert.Equal(0, accounts.GetAsync(a => a.Id == account.Id).Result.UserId);

            user.Accounts = new List<Account> { account };
            users.UpdateWithChildAsync(user).Wait();
            users.DelAsyncrec(users.GetWithChildAsync(user.Id).Result).Wait();
            Assert.Null(users.GetAsync(u => u.Id == user.Id).Result);
            Assert.Null(accounts.GetAsync(a => a.Id == account.Id).Result);
        }

        [Fact]
        public void SettingSetToNullReadsBackAsItsDefault()
        {
            Start();
            Settings.HOUR = "7";
            Assert.Equal("7", Settings.HOUR);
            Settings.HOUR = null;
            Assert.Equal("9", Settings.HOUR);
            Settings.NoPass = null;
            Assert.False(Settings.IsPassActive);
        }

        [Fact]
        public void PasswordCipherRoundTrips()
        {
            var stored = SecureEx.getAuth("s3cret");
            Assert.NotEqual("s3cret", stored);
            Assert.Equal("s3cret", SecureEx.DgetAuth(stored));
        }
    }
}
