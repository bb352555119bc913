/*
 * Tests entries, transfers, charges, edits, deletes, sharing, closing and sorting. Users and
 * transactions are seeded straight into the database, mostly through Seed, and the pages are then
 * driven by typed commands. Balance reads the currency-1 account of a user and Rows that user's
 * transactions. User 1 is the treasury (fund) and user 2 the capital; created accounts start at id
 * 3. With the drawer switch on (FullMode), an entry also writes a treasury row under the same
 * voucher number and moves the treasury balance; without it only the contact's side is written.
 */
using System;
using System.IO;
using System.Linq;
using SmartAccount.Models;
using Xunit;

namespace SmartAccount.Tests
{
    /// <summary>Entries, transfers, charges, edits, deletes, vouchers and the balance rules.</summary>
    public class TransactionsTests : AppTest
    {
        /// <summary>Taps a home tile, declining the first-open offer of a new currency.</summary>
        void Home(string tile)
        {
            // The currency offer appears only the first time a tile is opened, so its No is sent
            // only when the alert shows.
            if (Run("tap " + tile).Contains("== alert: Add currency"))
                Run("answer No");
        }

        /// <summary>
        /// Every account made here has phone 777; the final OK dismisses the success alert.
        /// </summary>
        void NewAccount(string name) => Run("tap New account", "type _Name " + name, "type _Phone 777", "tap Save", "answer OK");

        void FullMode() => Run("drawer open", "check _switch on", "drawer close");

        /// <summary>
        /// Single throws when the user has no currency-1 account, so a test that checks a balance
        /// first needs that account to exist.
        /// </summary>
        decimal Balance(int userId) { using (var db = Db()) return db.Table<Account>().Single(a => a.UserId == userId && a.CurrencyId == 1).AccBalance; }

        Transaction[] Rows(int userId) { using (var db = Db()) return db.Table<Transaction>().Where(t => t.UserId == userId).ToArray(); }

        /// <summary>
        /// The path where the platform helper keeps the photo of a voucher, named after its number.
        /// </summary>
        string Photo(int voucher) => Xamarin.Forms.DependencyService.Get<ISALocHelper>().GetPath(voucher + ".jpg");

        /// <summary>Users 3 (Ali, phone 00967777) and 4 (Sara) with accounts; Ali gets a credit of
        /// 100 (voucher 1, its treasury side when full) and sends Sara 30 (voucher 2).</summary>
        void Seed(bool treasury)
        {
            // Ali's stored 70 is his credit of 100 less the 30 he sends; Sara's 30 is what she
            // receives.
            using (var db = Db())
            {
                db.Insert(new User { Name = "Ali", Phone = "00967777", UserGroupId = 1 });
                db.Insert(new User { Name = "Sara", Phone = "555", UserGroupId = 1 });
                db.Insert(new Account { UserId = 3, CurrencyId = 1, AccBalance = 70 });
                db.Insert(new Account { UserId = 4, CurrencyId = 1, AccBalance = 30 });
                db.Insert(new Transaction { UserId = 3, CurrencyId = 1, VoucherNo = 1, TranTypeId = 1, Credit = 100, Note = "rent", TranDate = new DateTime(2026, 1, 2) });
                if (treasury)
                {
                    // In full mode the treasury holds 100, with a debit row under voucher 1
                    // mirroring Ali's credit.
                    db.Execute("update Account set AccBalance = 100 where UserId = 1");
                    db.Insert(new Transaction { UserId = 1, CurrencyId = 1, VoucherNo = 1, TranTypeId = 1, Debit = 100, Note = "Add(Ali)rent", TranDate = new DateTime(2026, 1, 2) });
                }
                // Both halves of the transfer share voucher 2 and point at each other through To
                // and From.
                db.Insert(new Transaction { UserId = 3, CurrencyId = 1, VoucherNo = 2, To = 4, Debit = 30, Note = "(Transfer to: Sara) ", TranDate = new DateTime(2026, 1, 3) });
                db.Insert(new Transaction { UserId = 4, CurrencyId = 1, VoucherNo = 2, From = 3, Credit = 30, Note = "(Transfer from: Ali) ", TranDate = new DateTime(2026, 1, 3) });
            }
            // SERNO 2 records the two seeded vouchers, so the next one the app books is 3.
            Setting.Settings.SERNO = "2";
        }

        [Fact]
        public void NewEntryOnAddTranPageSavesItForTheContactAndTheTreasury()
        {
            Start();
            FullMode();
            using (var db = Db())
            {
                // Khalil becomes user 3, with a balance of 5 and one entry whose From and To are
                // both himself.
                db.Insert(new User { Name = "Khalil", Phone = "555", UserGroupId = 1 });
                db.Insert(new Account { UserId = 3, CurrencyId = 1, AccBalance = 5 });
                db.Insert(new Transaction { UserId = 3, CurrencyId = 1, From = 3, To = 3, Credit = 5, TranDate = DateTime.Today });
            }
            // A file in the device's data directory that the camera step returns as the photo.
            File.WriteAllText(DataFile("pic.jpg"), "jpeg");
            Home("New transaction");
            Run("type AccNameList Ali", "type _Amnt 100", "type _Note first", "date _DatePicker 2026-03-04",
                "tap Reminder", "date _TDatePicker 2027-02-01", "tap Save", "tap camera", "answer Camera", "file " + DataFile("pic.jpg"), "tap Credit");
            // Ali is not Khalil: the unknown name is offered as a new account, then saved.
            Assert.Contains("Add Account name: Ali", Screen);
            // The new account Ali becomes user 4 with phone 888, and the pending credit is then
            // booked to him.
            Run("answer OK", "type _Phone 888", "tap Save");
            Assert.Contains("row 1: 2026/03/04 | 100.00 | .00 | first", Screen);
            // Ali gets 100, Khalil keeps 5, and in full mode the treasury gets 100.
            Assert.Equal((100m, 5m, 100m), (Balance(4), Balance(3), Balance(1)));
            var ali = Rows(4).Single();
            // The first voucher booked is 1, dated by the picker rather than today.
            Assert.Equal((1, new DateTime(2026, 3, 4)), (ali.VoucherNo, ali.TranDate));
            Assert.Equal(100m, Rows(1).Single(t => t.VoucherNo == 1).Debit);
            using (var db = Db())
                Assert.Equal(new DateTime(2027, 2, 1), db.Table<TReminder>().Single(r => r.Id == 1).Date.Date);
            // The photo is stored under the entry's voucher number.
            Assert.True(File.Exists(Photo(1)));
            // Picking another contact leaves Ali's balance as it is.
            Run("type AccNameList Khal", "tap row 1 _ListView");
            Assert.Equal(100m, Balance(4));
            // A pasted amount loses a stray letter, not its last digits.
            Assert.Contains("_Amnt: \"1,200\"", Run("type _Amnt 1a200"));
        }

        [Fact]
        public void TreasurySideOnlyInFullMode()
        {
            Start();
            NewAccount("Ali");
            Home("New transaction");
            // Without full mode the debit of 40 moves only Ali, and the treasury gets no row.
            Run("type AccNameList Ali", "tap row 1 _ListView", "type _Amnt 40", "tap Debit");
            Assert.Equal((-40m, 0m), (Balance(3), Balance(1)));
            Assert.Empty(Rows(1));
        }

        [Fact]
        public void PickedAccountIsBookedThoughAnotherSharesItsName()
        {
            Start();
            // User 3 has an account; the user inserted next, 4, shares the name and has none.
            NewAccount("Ali Hassan");
            using (var db = Db())
                db.Insert(new User { Name = "Ali Hassan", Phone = "555", UserGroupId = 1 });
            Home("New transaction");
            // Row 2 picks user 4, so the credit is booked to 4 and not to the first match.
            Run("type AccNameList Ali", "tap row 2 _ListView", "type _Amnt 9", "tap Credit");
            Assert.Equal(9m, Rows(4).Single().Credit);
            Assert.Empty(Rows(3));
        }

        [Fact]
        public void CashDebitPastTheTreasuryIsRefusedButANoCashOneIsNot()
        {
            Start();
            FullMode();
            NewAccount("Ali");
            Home("New transaction");
            // In full mode the treasury holds 0, so a cash debit of 30 is refused.
            Run("type AccNameList Ali", "tap row 1 _ListView", "type _Amnt 30", "tap Debit");
            Assert.Contains("The fund balance is not sufficient", Screen);
            // A non-cash entry skips the treasury check and leaves the treasury untouched.
            Run("answer OK", "check chknocash on", "type _Amnt 500", "type _Note late", "tap Debit");
            Assert.Equal((-500m, 0m), (Balance(3), Balance(1)));
            var row = Rows(3).Single();
            // A non-cash entry names the account as both From and To and prefixes its note with
            // "Non-cash#".
            Assert.Equal((3, 3, "Non-cash#late"), (row.From, row.To, row.Note));
            Assert.Empty(Rows(1));
            // Saving it again in EditTran labels it once.
            Run("tap row 1 list", "tap Save");
            Assert.Equal("(Non-cash)late", Rows(3).Single().Note);
        }

        [Fact]
        public void NewEntryOnAnAccountPageMovesItsBalance()
        {
            Start();
            FullMode();
            NewAccount("Ali");
            Home("Accounts");
            Run("tap Ali", "tap New operation", "tap OK", "type _Amnt 15", "tap Credit");
            Assert.Contains("label lblBalance: 15.00", Screen);
            // The page shows the fund balance, the treasury's 15, next to the account.
            Assert.Contains("label _TrBal: Fund :  15.00 US Dollar", Screen);
            Assert.Contains("row 1: " + DateTime.Today.ToString("yyyy/MM/dd") + " | 15.00 | .00", Screen);
            Assert.Equal((15m, 15m), (Balance(3), Balance(1)));
            // The contact's row and the treasury's row share one voucher number.
            Assert.Equal(Rows(3).Single().VoucherNo, Rows(1).Single().VoucherNo);
        }

        [Fact]
        public void TransferDebitsTheSenderAndCreditsTheRecipient()
        {
            Start();
            NewAccount("Ali");
            using (var db = Db())
                db.Insert(new User { Name = "Sara", Phone = "555", UserGroupId = 1 });
            Home("Accounts");
            // The amount is typed before the recipient is searched for and picked; the
            // confirmation names the recipient and the amount.
            Run("tap Ali", "tap Transfer", "type _Amnt 25", "type Search Sa", "tap Sara");
            Assert.Contains("Transfer to :-  Sara# 25", Screen);
            Run("answer OK");
            Assert.Contains("label lblBalance: -25.00", Screen);
            // Sara had no account row; the transfer leaves her one with a balance of 25.
            Assert.Equal((-25m, 25m), (Balance(3), Balance(4)));
            var sent = Rows(3).Single();
            var got = Rows(4).Single();
            Assert.Equal((25m, 4, 25m, 3), (sent.Debit, sent.To, got.Credit, got.From));
            Assert.Equal(sent.VoucherNo, got.VoucherNo);
            // An amount in Arabic-Indic digits opens the recipient list too.
            Run("tap Transfer", "type _Amnt ٥", "tap Search", "tap Sara", "answer OK");
            Assert.Equal((-30m, 30m), (Balance(3), Balance(4)));
        }

        [Fact]
        public void ChargeCreditsCapitalAndTreasuryAndWaitsForAnAmount()
        {
            Start();
            FullMode();
            Home("Accounts");
            // Save with an empty amount and then with 0 is refused each time, and the popup stays
            // open.
            Run("tap Add balance", "tap Save", "answer OK", "type _Amnt 0", "tap Save", "answer OK");
            Assert.Contains("== popup ChargeTr ==", Screen);
            Run("type _Amnt 500", "type _Note start", "tap Save", "answer OK");
            Assert.Contains("label _TrBal: 500.00", Screen);
            // A charge of 500 credits the capital and debits the treasury by the same 500.
            Assert.Equal((500m, 500m), (Balance(1), Balance(2)));
            Assert.Equal((500m, 500m), (Rows(2).Single().Credit, Rows(1).Single().Debit));
        }

        [Fact]
        public void EditingAnEntryOrATransferMovesBothSidesByTheDifference()
        {
            Start();
            FullMode();
            Seed(true);
            Home("Accounts");
            // A refused save first: the page still shows the saved row and balance after the next.
            Run("tap Ali", "tap rent", "type _AmntC", "tap Save", "answer OK", "type _AmntC 150", "date _DatePicker 2026-02-01", "type _Note rent+",
                "pick pickOfUType Debts", "tap Save");
            Assert.Contains("2026/02/01 | 150.00 | .00 | rent+", Screen);
            // Ali moves by the difference, 70 + 50 = 120, and the treasury by the same 50, to 150.
            Assert.Equal((120m, 150m), (Balance(3), Balance(1)));
            var entry = Rows(3).Single(t => t.VoucherNo == 1);
            Assert.Equal((new DateTime(2026, 2, 1), 2), (entry.TranDate.Date, entry.TranTypeId));
            Assert.Equal(150m, Rows(1).Single().Debit);

            Run("tap row 1", "tap Cancel");
            Assert.Contains("picker pickOfFiles: (Choose image source) [Camera|Phone]", Screen);
            // The transfer rises from 30 to 50, a difference of 20: Ali goes from 120 to 100 and
            // Sara from 30 to 50.
            Run("type _AmntD", "tap btnupdate", "answer OK", "type _AmntD 50", "tap btnupdate");
            Assert.Contains("label lblBalance: 100.00", Screen);
            Assert.Equal((100m, 50m), (Balance(3), Balance(4)));
            Assert.Equal(50m, Rows(4).Single().Credit);
        }

        [Fact]
        public void DeletingAnEntryOrATransferReversesBothSides()
        {
            Start();
            FullMode();
            Seed(true);
            File.WriteAllText(Photo(1), "jpeg");
            using (var db = Db())
                db.Insert(new TReminder { Id = 1, Date = DateTime.Today, Note = "rent", AccName = "Ali" });
            Home("Accounts");
            // Deleting the rent entry removes 100 from Ali, leaving -30, along with its treasury
            // row, its photo and the reminder noted "rent".
            Run("tap Ali", "tap rent", "tap Delete", "answer OK");
            Assert.Contains("list list: 1 rows", Screen);
            Assert.Equal((-30m, 0m), (Balance(3), Balance(1)));
            Assert.Empty(Rows(1));
            Assert.False(File.Exists(Photo(1)));
            using (var db = Db())
                Assert.Empty(db.Table<TReminder>());

            // Deleting the transfer returns 30 to Ali and takes 30 from Sara, leaving both at 0
            // with no rows.
            Run("tap row 1", "tap btndelete", "answer OK");
            Assert.Equal((0m, 0m), (Balance(3), Balance(4)));
            Assert.Empty(Rows(3).Concat(Rows(4)));
            Assert.Contains("== UserList", Screen);
        }

        [Fact]
        public void EntryIsSharedAsTextAndAsAVoucherWithItsEditedFields()
        {
            Start();
            Seed(false);
            Home("Accounts");
            Run("tap Ali", "tap rent", "tap (shareTR.png)", "answer Share as text");
            Assert.Contains("android.intent.action.SEND type=text/plain", Screen);
            Assert.Contains("Details : rent", Screen);
            Run("tap (shareTR.png)", "answer Share as PDF");
            Assert.Contains("== modal VoucherPage: Receipt voucher ==", Screen);
            Assert.Contains("entry CustName: \"Ali\"", Screen);
            // Edits on the voucher page are saved to the entry: the customer name, the details,
            // and document number 1.
            Run("type CustName Ali Hassan", "type _Note rent of May", "tap Share", "answer v1");
            var entry = Rows(3).Single(t => t.VoucherNo == 1);
            Assert.Equal(("Ali Hassan", "rent of May", 1), (entry.CustName, entry.VoucherDetails, entry.DocNo));

            // The reminder's due date on the voucher is slash-separated on a device whose dates are not.
            var due = DateTime.Today.AddDays(20);
            InRegion("de-DE", () =>
            {
                Start();
                Home("Accounts");
                Run("tap Ali", "tap rent", "tap (shareTR.png)", "answer Share as PDF", "tap Reminder", "date _TDatePicker " + due.ToString("yyyy-MM-dd"), "tap btn");
                // The due date appears with slashes even under de-DE, where dates use dots.
                Assert.Contains("label: " + due.ToString("yyyy'/'MM'/'dd"), Screen);
            });
        }

        [Fact]
        public void ClosingABalanceLeavesOneClosingEntry()
        {
            Start();
            Seed(false);
            Home("Accounts");
            // After Lock0 and the prompts, Ali has one transaction left: a credit equal to his 70
            // balance.
            Run("tap Ali", "tap Lock0", "answer OK", "answer OK", "answer OK", "answer No");
            Assert.Contains("== UserList", Screen);
            var closing = Rows(3).Single();
            Assert.Equal((70m, 0m), (closing.Credit, closing.Debit));
            Assert.StartsWith("Balance closing - ", closing.Note);
        }

        [Fact]
        public void AccountPageSortsItsRowsAndReachesTheContact()
        {
            Start();
            Seed(false);
            Home("Accounts");
            Run("tap Ali", "tap Datesort");
            // Datesort lists the newest entry first: 2026/01/03 before 2026/01/02.
            Assert.Matches("row 1: 2026/01/03[^\n]*\n[^\n]*row 2: 2026/01/02", Screen);
            Run("tap Csort");
            // Csort puts the transfer, which has no credit, before the credit of 100.
            Assert.Matches("row 1: [^\n]*\\| \\.00 \\|[^\n]*\n[^\n]*row 2: [^\n]*\\| 100\\.00", Screen);
            Run("tap Dsort");
            Assert.Matches("row 1: [^\n]*\\| 100\\.00[^\n]*\n[^\n]*row 2: [^\n]*\\| 30\\.00", Screen);
            // The stored 00967777 is dialled as +967777, with the leading 00 replaced by a plus.
            Assert.Contains("* call: +967777", Run("tap _callP"));
            // The message says the 70 balance is owed to the user.
            Assert.Contains("* sms: +967777: Owed to you : 70.00 US Dollar", Run("tap SMS"));
            Run("tap _callW");
            // The link carries the number without the plus, the balance of 70, and 20260103, the
            // date of the latest seeded entry.
            Assert.Contains("* link: https://api.whatsapp.com/send?phone=967777&text=Balance : 70.00 US Dollar/Date :20260103", Run("answer Online"));
        }
    }
}
