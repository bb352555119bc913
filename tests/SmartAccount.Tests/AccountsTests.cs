/*
 * Drives the app with typed commands through AppTest.Run, checks the text each command leaves in
 * Screen, and opens the device's SQLite file through Db() to check what was stored. Each test
 * calls Start() first so it gets a fresh app on its own device directory. NewAccount, Accounts and
 * AddInDrawer bundle the command runs that most tests repeat. Some tests set Settings values
 * directly between commands to put the app into a given state. The assertions rest on seeded rows:
 * users 1 and 2 exist before the first created user, who gets id 3, and groups 1 to 3 are
 * Customers, Friends and Suppliers.
 */
using System;
using System.IO;
using System.Linq;
using SmartAccount.Models;
using SmartAccount.Setting;
using Xunit;

namespace SmartAccount.Tests
{
    /// <summary>Accounts, groups, regions, currencies, transaction types, reminders and text
    /// shortcuts, run through the stand-in device.</summary>
    public class AccountsTests : AppTest
    {
        /// <summary>
        /// Ten days ahead, in the yyyy-MM-dd form the date command takes, so a reminder set to it
        /// passes the future-date check; it is computed once, when the class is first used.
        /// </summary>
        static readonly string Later = DateTime.Today.AddDays(10).ToString("yyyy-MM-dd");

        /// <summary>Home tile "New account": fills the popup, runs the extra commands, saves.</summary>
        void NewAccount(string name, string phone, params string[] more)
        {
            // Home tile lbl1 opens the AddAccount popup; the name and phone are typed first so
            // that any picks passed in more act on the open popup.
            Run("tap lbl1", "type _Name " + name, "type _Phone " + phone);
            Run(more);
            // btn saves and the OK dismisses the success alert. A duplicate phone would raise the
            // "Save anyway?" prompt instead, which this OK answers, leaving the success alert
            // open, so each caller gives a phone of its own.
            Run("tap btn", "answer OK");
        }

        /// <summary>Home tile "Accounts"; the first time it offers a new currency first.</summary>
        void Accounts()
        {
            Run("tap lbl2");
            // A pending dialog here can only be the first-open currency offer; on later calls
            // there is none and nothing is answered.
            if (Phone.Dialogs.Count > 0)
            {
                Run("answer No");
            }
        }

        /// <summary>A drawer item, then a name typed and saved in the popup it opens.</summary>
        void AddInDrawer(string item, params string[] typed)
        {
            Run("drawer open", "tap " + item);
            // Each typed pair becomes a type command, so "name North" becomes "type name North";
            // btn1 saves and OK dismisses the confirmation. Runs that expect a refusal spell their
            // commands out instead, because this OK would be answered too early.
            Run(typed.Select(t => "type " + t).Concat(new[] { "tap btn1", "answer OK" }).ToArray());
        }

        [Fact]
        public void AddAccountRefusesBlanksAndSavesTheUserWithItsAccount()
        {
            Start();
            AddInDrawer("Regions", "name North");
            // The vCard sits in the device directory so that the "file" command can hand it to the
            // contact picker opened by GetContact.
            File.WriteAllText(Path.Combine(Device, "card.vcf"), "BEGIN:VCARD\nFN:Ali\nTEL;TYPE=CELL:+967 777-123\nEND:VCARD\n");
            // Saving with every field empty reports the missing name before the missing phone.
            Run("tap lbl1", "tap btn");
            Assert.Contains("Please enter the account name", Screen);
            Run("answer OK", "type _Name Ali", "tap btn");
            Assert.Contains("Please enter the phone number", Screen);
            Run("answer OK", "tap GetContact", "file " + Path.Combine(Device, "card.vcf"));
            // The contact's number "+967 777-123" is stored as digits only: the plus, the space
            // and the dash are dropped.
            Assert.Contains("entry _Phone: \"967777123\"", Screen);
            Run("pick pickOfRegion North", "pick pickOfGrp Friends", "tap btn");
            Assert.Contains("Operation completed successfully", Screen);
            Run("answer OK");
            using (var db = Db())
            {
                var user = db.Table<User>().Single(u => u.Name == "Ali");
                // Group 2 is Friends and region 1 is North, the only region added.
                Assert.Equal(("967777123", 2, (int?)1), (user.Phone, user.UserGroupId, user.RegionId));
                var account = db.Table<Account>().Single(a => a.UserId == user.Id);
                // A new account starts in currency 1 with a zero balance.
                Assert.Equal((1, 0m), (account.CurrencyId, account.AccBalance));
            }
        }

        [Fact]
        public void DuplicatePhoneAsksBeforeSaving()
        {
            Start();
            NewAccount("Ali", "777");
            Run("tap lbl1", "type _Name Omar", "type _Phone 777", "tap btn");
            Assert.Contains("belongs to another account. Save anyway?", Screen);
            // Answering No returns to the still-open AddAccount popup with its typed fields, which
            // is why the later tap on btn saves Omar without retyping.
            Assert.Contains("popup AddAccount", Run("answer No"));
            using (var db = Db())
            {
                Assert.Equal(1, db.Table<User>().Count(u => u.Phone == "777"));
            }
            // The first OK accepts the duplicate phone and the second dismisses the success alert.
            Run("tap btn", "answer OK", "answer OK");
            using (var db = Db())
            {
                Assert.Equal(2, db.Table<User>().Count(u => u.Phone == "777"));
                // UserId > 2 leaves out the seeded users, so only the two created accounts are
                // counted.
                Assert.Equal(2, db.Table<Account>().Count(a => a.UserId > 2));
            }
        }

        [Fact]
        public void AccountListStepsThroughGroupsSearchesAndOpensAnAccount()
        {
            Start();
            NewAccount("Ali", "777");
            NewAccount("Omar", "888", "pick pickOfGrp Friends");
            Accounts();
            // Here the list opens on Friends, the group picked for Omar, and lists only that
            // group's accounts.
            Assert.Contains("label currGroup: Friends", Screen);
            Assert.Contains("row 1: Omar | 888", Screen);
            Assert.DoesNotContain("Ali", Screen);
            // Back steps to the previous group, Customers, where Ali is listed.
            Run("tap back");
            Assert.Contains("label currGroup: Customers", Screen);
            Assert.Contains("row 1: Ali | 777", Screen);
            // The search "om" finds Omar although its letters differ in case.
            Run("type _SearchBar om");
            Assert.Contains("row 1: Omar | 888", Screen);
            // With a default that names no currency a tap opens nothing, and the next tap still counts.
            Settings.DefCurrency = "EUR";
            // A type command with no value clears the search bar so Ali is listed again.
            Run("type _SearchBar", "tap Ali");
            Assert.DoesNotContain("== DoTransaction ==", Screen);
            // Picking a real currency makes the next tap on Ali open the transaction page, headed
            // with the name and the currency's description.
            Run("pick pickOfCUR USD", "tap Ali");
            Assert.Contains("== DoTransaction ==", Screen);
            Assert.Contains("label _TrBal: Ali # US Dollar", Screen);
        }

        [Fact]
        public void EditAccountSavesItsFieldsAndKeepsAnUnchangedRegion()
        {
            Start();
            AddInDrawer("Regions", "name North");
            AddInDrawer("Regions", "name South");
            NewAccount("Ali", "777", "pick pickOfRegion North");
            Accounts();
            // A region shows in parentheses after the name.
            Assert.Contains("row 1: Ali(North) | 777", Screen);
            // Row 1 opens Ali's page and Editacc opens the editor with the saved region
            // preselected.
            Run("tap row 1", "tap Editacc");
            Assert.Contains("picker pickOfRegion: North", Screen);
            // Suppliers is group 3; the region picker is left as it is.
            Run("type _AccName Ali Saleh", "type _PhoneNO 7001", "pick pickOfUType Suppliers", "tap btn2");
            using (var db = Db())
            {
                var user = db.Table<User>().Single(u => u.Id == 3);
                // RegionId is still 1 although the region picker was not touched.
                Assert.Equal(("Ali Saleh", "7001", 3, (int?)1), (user.Name, user.Phone, user.UserGroupId, user.RegionId));
            }
            // Picking South, the second region added, stores RegionId 2.
            Run("tap Editacc", "pick pickOfRegion South", "tap btn2");
            using (var db = Db())
            {
                Assert.Equal(2, db.Table<User>().Single(u => u.Id == 3).RegionId);
            }
        }

        [Fact]
        public void DeleteAccountIsRefusedWhileItHasABalance()
        {
            Start();
            NewAccount("Sami", "555");
            Accounts();
            // btn1 books 100 and leaves a balance, so the delete is refused; the btn2 run that
            // follows books the same 100 back and brings the balance to zero.
            Run("tap Sami", "tap btnAdd", "type _Amnt 100", "tap btn1", "tap DeleteAcc", "answer OK");
            Assert.Contains("cannot be deleted because it has a balance", Screen);
            Run("answer OK", "tap btnAdd", "type _Amnt 100", "tap btn2", "tap DeleteAcc", "answer OK");
            Assert.Contains("== UserList ==", Screen);
            using (var db = Db())
            {
                // The deleted account's user, its two transactions and its account row are gone;
                // the two seeded users remain.
                Assert.Equal(2, db.Table<User>().Count());
                Assert.Equal(0, db.Table<Transaction>().Count());
                Assert.Equal(1, db.Table<Account>().Count());
            }
        }

        [Fact]
        public void GroupsAndRegionsAreAddedRenamedAndDeleted()
        {
            Start();
            // VIP becomes the fifth group, after the four built-in ones.
            AddInDrawer("Account classification", "name VIP");
            // "vip" counts as a duplicate of VIP although its case differs.
            Run("drawer open", "tap Account classification", "type name vip", "tap btn1");
            Assert.Contains("This item already exists", Screen);
            // Selecting row 5 and saving renames VIP to Gold rather than adding a row.
            Run("answer OK", "tap row 5", "type name Gold", "tap btn1", "answer OK", "drawer open", "tap Account classification");
            Assert.Contains("row 5: Gold", Screen);
            Run("tap row 5 Delete.png", "answer OK");
            AddInDrawer("Regions", "name North");
            // A region differing only in case keeps the popup open and is not saved; only one
            // region remains when checked.
            Run("drawer open", "tap Regions", "type name north", "tap btn1");
            Assert.Contains("popup userGroup", Screen);
            // Row 1 is North, renamed here to South.
            Run("tap row 1", "type name South", "tap btn1", "answer OK", "drawer open", "tap Regions");
            Assert.Contains("row 1: South", Screen);
            using (var db = Db())
            {
                // Gold is gone and the four built-in groups keep their order.
                Assert.Equal(new[] { "Customers", "Friends", "Suppliers", "General" }, db.Table<UserGroup>().Select(g => g.Name));
                Assert.Equal("South", db.Table<Region>().Single().Name);
            }
            Run("tap row 1 Delete.png", "answer OK");
            using (var db = Db())
            {
                Assert.Equal(0, db.Table<Region>().Count());
            }
        }

        [Fact]
        public void GroupInUseOrBuiltInIsKeptAndADeleteClearsTheDefaultGroup()
        {
            Start();
            NewAccount("Ali", "777", "pick pickOfGrp General");
            // Row 4, General, holds Ali's account, so its delete is refused.
            Run("drawer open", "tap Account classification", "tap row 4 Delete.png");
            Assert.Contains("cannot be deleted", Screen);
            // Customers in row 1 is not deleted; the popup stays open and Customers is still
            // listed afterwards.
            Run("answer OK", "tap row 1 Delete.png");
            Assert.Contains("popup userGroup", Screen);
            // Row 3, Suppliers, is in use by no account and goes after the OK.
            Run("tap row 3 Delete.png", "answer OK");
            Accounts();
            // After the delete the list opens on Customers, not on General, the group Ali was
            // saved under.
            Assert.Contains("label currGroup: Customers", Screen);
            using (var db = Db())
            {
                Assert.Equal(new[] { "Customers", "Friends", "General" }, db.Table<UserGroup>().Select(g => g.Name));
            }
        }

        [Fact]
        public void CurrenciesAreAddedEditedAndDeletedAndTheDefaultFollows()
        {
            Start();
            // Turns on the drawer switch, the same step TransactionsTests calls FullMode.
            Run("drawer open", "check _switch on");
            AddInDrawer("Add currency", "name EUR", "desc Euro");
            // The newly added currency becomes the default.
            Assert.Equal("EUR", Settings.DefCurrency);
            AddInDrawer("Add currency", "name SAR", "desc Riyal");
            // Row 3 is SAR; editing its description keeps SAR as the default.
            Run("drawer open", "tap Add currency", "tap row 3", "type desc Saudi riyal", "tap btn1", "answer OK");
            Assert.Equal("SAR", Settings.DefCurrency);
            // The tap on row 1 leaves US Dollar in place; only EUR in row 2 is deleted after the
            // OK.
            Run("drawer open", "tap Add currency", "tap row 1 Delete.png", "tap row 2 Delete.png", "answer OK");
            using (var db = Db())
            {
                Assert.Equal(new[] { "US Dollar", "Saudi riyal" }, db.Table<Currency>().Select(c => c.Desc));
            }
            // The fund balance of the account list is that of the default currency.
            Accounts();
            // A default that names no currency: the charge tap does nothing until one is picked.
            Settings.DefCurrency = "EUR";
            // btnmoney opens the charge popup.
            Run("tap btnmoney");
            Assert.DoesNotContain("popup ChargeTr", Screen);
            // With SAR picked the charge opens, and a charge of 50 shows as the fund balance.
            Run("pick pickOfCUR SAR", "tap btnmoney", "type _Amnt 50", "tap btn2", "answer OK");
            Assert.Contains("label _TrBal: 50.00", Screen);
        }

        [Fact]
        public void CurrencyWithTransactionsIsKept()
        {
            Start();
            AddInDrawer("Add currency", "name EUR", "desc Euro");
            NewAccount("Ali", "777");
            Accounts();
            // The entry is booked in EUR, currency 2, which became the default when it was added;
            // deleting row 2 is therefore refused.
            Run("tap Ali", "tap btnAdd", "type _Amnt 100", "tap btn1", "drawer open", "tap Add currency", "tap row 2 Delete.png");
            Assert.Contains("cannot be deleted", Screen);
            Run("answer OK");
            using (var db = Db())
            {
                Assert.Equal(2, db.Table<Currency>().Count());
                Assert.Equal(2, db.Table<Transaction>().Single().CurrencyId);
            }
        }

        [Fact]
        public void TransactionTypesAreAddedRenamedAndDeleted()
        {
            Start();
            // Rent becomes type 7, after six built-in types.
            AddInDrawer("Transaction classification", "name Rent");
            // "RENT" is refused as a duplicate of Rent although its case differs.
            Run("drawer open", "tap Transaction classification", "type name RENT", "tap btn1");
            Assert.Contains("This item already exists", Screen);
            Run("answer OK", "tap row 7", "type name Rents", "tap btn1", "answer OK", "drawer open", "tap Transaction classification");
            Assert.Contains("row 7: Rents", Screen);
            // The tap on row 1 removes nothing; only Rents in row 7 goes after the OK, leaving six
            // types with Expenses first.
            Run("tap row 1 Delete.png", "tap row 7 Delete.png", "answer OK");
            using (var db = Db())
            {
                Assert.Equal(6, db.Table<TranType>().Count());
                Assert.Equal("Expenses", db.Table<TranType>().First().Tran_Type);
            }
        }

        [Fact]
        public void ReminderIsSavedEditedAndDeletedButNotForAPastDate()
        {
            Start();
            NewAccount("Ali", "777");
            Accounts();
            // A past date is refused before the reminder is accepted.
            Run("tap Ali", "tap btnAdd", "tap Reminder", "date _TDatePicker 2020-01-01", "tap btn");
            Assert.Contains("The reminder date must be later than now", Screen);
            // The reminder set Later is kept with the credit of 100 noted "loan" booked by btn1;
            // lbl4 on the home page lists reminders.
            Run("answer OK", "date _TDatePicker " + Later, "tap btn", "type _Amnt 100", "type _Note loan", "tap btn1", "tap Home", "tap lbl4");
            // A reminder row shows the account, the note, and the side and amount of its entry.
            Assert.Contains("row 1: Ali | loan(Credit : 100.00)", Screen);
            Run("tap row 1", "date _TDatePicker " + DateTime.Today.AddDays(20).ToString("yyyy-MM-dd"), "type _Note pay back", "tap btn", "answer OK");
            using (var db = Db())
            {
                var reminder = db.Table<TReminder>().Single();
                // The stored date has no time part: it equals the date twenty days ahead at
                // midnight.
                Assert.Equal((DateTime.Today.AddDays(20), "pay back", "Ali"), (reminder.Date, reminder.Note, reminder.AccName));
            }
            Run("tap row 1", "tap delete", "answer OK");
            Assert.Contains("list list: 0 rows", Screen);
            using (var db = Db())
            {
                Assert.Equal(0, db.Table<TReminder>().Count());
            }
        }

        [Fact]
        public void DueDatesAreListedByDateAndZeroMinutesAreKept()
        {
            Start();
            using (var db = Db())
            {
                // Reminders inserted directly with fixed ids: one due today and one ten days
                // ahead.
                db.Insert(new TReminder { Id = 1, Date = DateTime.Today, Note = "today", AccName = "Zed" });
                db.Insert(new TReminder { Id = 2, Date = DateTime.Today.AddDays(10), Note = "later", AccName = "Amr" });
            }
            // Tapping "later" opens Amr's reminder and saves its new note.
            Run("tap lbl4", "tap later", "type _Note later on", "tap btn", "answer OK");
            Assert.Contains("row 1: Zed | today", Screen);
            // The Today group header is listed before Amr's later reminder.
            Assert.True(Screen.IndexOf("group: Today") < Screen.IndexOf("Amr | later on"));
            // Minute "0" is stored as "0", not dropped or emptied.
            Run("tap timeSetting", "type _lbhour 8", "type _lbmin 0", "back");
            Assert.Equal(("8", "0"), (Settings.HOUR, Settings.MIN));
        }

        [Fact]
        public void TextShortcutsAreAddedUpdatedOfferedAndDeleted()
        {
            Start();
            // lbl6 and Fenterd open the text shortcuts; _fname is the key and Text its expansion.
            Run("tap lbl6", "tap Fenterd", "type _fname rent", "type Text Monthly rent", "tap Save");
            Assert.Contains("row 1: / | rent | Monthly rent", Screen);
            // Tapping the existing key loads it, so Save updates row 1 instead of adding a row.
            Run("tap rent", "type Text Monthly rent paid", "tap Save");
            Assert.Contains("row 1: / | rent | Monthly rent paid", Screen);
            // A restart on the same Device keeps the database; the shortcut is read back from it.
            Start();
            // lbl5 opens a new transaction, No declines the currency offer, and "/re" makes the
            // page offer shortcuts whose key starts with "re".
            Run("tap lbl5", "answer No", "type _Note paid /re");
            Assert.Contains("row 1: rent", Screen);
            Run("tap row 1 _ListDetail");
            // Picking the shortcut replaces "/re" with its text: "paid /re" becomes "paid Monthly
            // rent paid".
            Assert.Contains("_Note: \"paid Monthly rent paid\"", Screen);
            Start();
            // Del removes the shortcut from the list and from the database.
            Run("tap lbl6", "tap Fenterd", "tap rent", "tap Del");
            Assert.Contains("list listView: 0 rows", Screen);
            using (var db = Db())
            {
                Assert.Equal(0, db.Table<FTxtEnterd>().Count());
            }
        }
    }
}
