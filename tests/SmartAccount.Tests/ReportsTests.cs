/*
 * Exercises the report pages and the PDFs they write. Seed adds a region, a second currency, and
 * three users in the Customers and Friends groups, with accounts whose stored balances agree with
 * their January 2025 entries. OpenReport walks from the home page into a report, and Shows checks
 * texts on the last screen. Pdf finds the last PDF the screen names and reads it with the
 * pdftotext and pdfinfo command-line tools (one test also uses pdfimages). Tool starts these by
 * name, so they must be on the PATH of the machine running the tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SkiaSharp;
using SmartAccount.Models;
using SQLite;
using Xunit;

namespace SmartAccount.Tests
{
    /// <summary>The detailed and total reports, their PDFs, the account statement, vouchers,
    /// balances by currency, sharing and the search popup, run through the stand-in device.</summary>
    public class ReportsTests : AppTest
    {
        /// <summary>Ali (id 3, Customers, region North), Omar (4, Customers) and Sami (5, Friends)
        /// with their accounts, and entries in January 2025.</summary>
        void Seed()
        {
            using (var db = Db())
            {
                // Ids follow the seed: North is region 1, EUR is currency 2, and Ali, Omar and
                // Sami are users 3, 4 and 5 after the two seeded users.
                db.Insert(new Region { Name = "North" });
                db.Insert(new Currency { CurName = "EUR", Desc = "Euro" });
                db.Insert(new User { Name = "Ali", Phone = "00967777", UserGroupId = 1, RegionId = 1 });
                db.Insert(new User { Name = "Omar", Phone = "00967888", UserGroupId = 1 });
                db.Insert(new User { Name = "Sami", Phone = "00967999", UserGroupId = 2 });
                // Each stored balance is the credit minus the debit of that account's entries. For
                // example, Ali in dollars has credits 30 and 5 against debits 100 and 80, so 35 -
                // 180 = -145.
                foreach (var (user, currency, balance) in new[] { (3, 1, -145m), (4, 1, 300m), (5, 1, 20m), (3, 2, 40m) })
                {
                    db.Insert(new Account { UserId = user, CurrencyId = currency, AccBalance = balance, AccOpenDate = "2025-01-01", LabelColor = "Black" });
                }
                // The dates straddle OpenReport's January 10-20 window: one entry before, one at
                // 00:00 on the first day, one at 23:59 on the last day, and one after.
                Entry(db, 3, "2025-01-05 10:00", 100, 0, 1, "old debt");
                Entry(db, 3, "2025-01-10 00:00", 0, 30, 2, "first day");
                Entry(db, 4, "2025-01-12 12:00", 0, 300, 5, "omar pays the january bill");
                Entry(db, 5, "2025-01-14 12:00", 0, 20, 1, "sami");
                Entry(db, 3, "2025-01-15 12:00", 0, 40, 1, "euro in", 2);
                Entry(db, 3, "2025-01-20 23:59", 80, 0, 1, "last day");
                Entry(db, 3, "2025-01-21 09:00", 0, 5, 1, "after");
            }
        }

        /// <summary>
        /// The arguments are debit, then credit, then type. TranDate and RealTrDate get the same
        /// moment, and every entry uses voucher 1.
        /// </summary>
        static void Entry(SQLiteConnection db, int user, string date, decimal debit, decimal credit, int type, string note, int currency = 1)
        {
            var when = DateTime.Parse(date);
            db.Insert(new Transaction { UserId = user, TranDate = when, RealTrDate = when, Debit = debit, Credit = credit, TranTypeId = type, CurrencyId = currency, Note = note, VoucherNo = 1 });
        }

        /// <summary>Home "Reports", the detailed (or total) report, January 10-20 for the detailed one.</summary>
        void OpenReport(bool total = false)
        {
            // The total route sets no dates; the detailed one narrows the report to January 10-20.
            Run(total ? new[] { "tap lbl3", "tap foto1", "tap btn1" } : new[] { "tap lbl3", "tap btn1", "date _DateFrom 2025-01-10", "date _DateTo 2025-01-20" });
        }

        void Shows(params string[] texts)
        {
            foreach (string text in texts)
            {
                Assert.Contains(text, Screen);
            }
        }

        /// <summary>The text of the PDF the last command opened or shared, as pdftotext reads it
        /// (NFKC, direction marks dropped), a form feed after each page; the count of pages agrees
        /// with pdfinfo.</summary>
        string Pdf(out string path)
        {
            // Takes the last "(file ….pdf)" on the screen, which is the newest PDF opened or
            // shared; it throws if the screen names none.
            path = Regex.Matches(Screen, @"\(file ([^)]+\.pdf)\)").Last().Groups[1].Value;
            // NFKC also turns Arabic presentation forms back into the plain letters the assertions
            // use.
            string text = Regex.Replace(Tool("pdftotext", "-layout", path, "-").Normalize(NormalizationForm.FormKC), "[\u200E-\u202E]", "");
            // The text after the last form feed is not a page, so the page count equals the number
            // of form feeds.
            string[] pages = text.Split('\f').SkipLast(1).ToArray();
            Assert.Equal(pages.Length.ToString(), Regex.Match(Tool("pdfinfo", path), @"Pages:\s+(\d+)").Groups[1].Value);
            return text;
        }

        string Pdf() => Pdf(out _);

        static string Tool(string name, params string[] args)
        {
            // Only standard output is redirected, and it is read to the end before WaitForExit, so
            // a full pipe cannot stall the tool.
            var info = new ProcessStartInfo(name) { RedirectStandardOutput = true };
            args.ToList().ForEach(info.ArgumentList.Add);
            using (var process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void DetailedReportShowsAGroupBetweenTwoDatesAndEachFilterRecomputes()
        {
            Start();
            Seed();
            // Customers in dollars between the dates: Ali's 30 credit, Omar's 300 credit and Ali's
            // 80 debit, so credits of 330 minus debits of 80 give 250. The opening -100 is the old
            // debt of January 5. The current 155 is Ali's -145 plus Omar's 300, shown as Credit
            // because it is positive.
            OpenReport();
            // Both dates are inclusive whatever the time of day; the opening balance is what came
            // before the start date and the current balance covers every date.
            Shows("currGroup: Customers", "list list: 3 rows", "row 1: first day | 30.00 | .00 | Ali | 2025/01/10", "row 2: omar pays the january bill | 300.00 | .00 | Omar",
                "row 3: last day | .00 | 80.00 | Ali | 2025/01/20", "currentBal: Opening balance = -100.00", "FDebit: 80.00", "FCredit: 330.00",
                "FTotal: 250.00", "Ttype: Credit", "Amnt: 155.00", "DescAmnt: Credit : ");
            // North holds Ali only: 30 - 80 = -50 for the period and -145 now, a Debit.
            Run("pick PickOfRegion North");
            Shows("list list: 2 rows", "FTotal: -50.00", "Ttype: Debit", "Amnt: -145.00", "DescAmnt: Debit : ");
            // Type Debts keeps only the type 2 entry, and the opening and current balances count
            // only that type too: .00 before the window and 30 now.
            Run("pick pickOfType Debts");
            Shows("list list: 1 rows", "row 1: first day", "currentBal: Opening balance = .00", "Amnt: 30.00");
            // Forward moves to the next group, Friends, where Sami's single 20 credit is the whole
            // balance.
            Run("pick PickOfRegion All", "pick pickOfType All", "tap forward");
            Shows("currGroup: Friends", "list list: 1 rows", "row 1: sami | 20.00 | .00 | Sami", "Amnt: 20.00");
            // Back in Customers, only Ali's 40 euro credit of January 15 falls in the window.
            Run("tap back", "pick pickOfCUR EUR");
            Shows("currGroup: Customers", "CurrType: Euro", "list list: 1 rows", "row 1: euro in | 40.00", "Amnt: 40.00");
        }

        [Fact]
        public void TotalReportListsBalancesSortsFiltersAndSendsThem()
        {
            Start();
            Seed();
            // Omar's only credit is on January 12 and Ali's last is on January 21, the dates shown
            // in the rows; 300 - 145 = 155.
            OpenReport(total: true);
            // The last date is that of the last credit; the sum is that of the listed balances.
            Shows("currGroup: Customers", "row 1: 2025/01/12 | 300.00 | Omar", "row 2: 2025/01/21 | -145.00 | Ali", "Amnt: 155.00", "DescAmnt: Credit : ");
            // Bsort puts the lowest balance, Ali's -145, first; two taps of Nsort end with Omar
            // first.
            Assert.Contains("row 1: 2025/01/21 | -145.00 | Ali", Run("tap Bsort"));
            Assert.Contains("row 1: 2025/01/12 | 300.00 | Omar", Run("tap Nsort", "tap Nsort"));
            Run("pick PickOfRegion North");
            Shows("list list: 1 rows", "Amnt: -145.00", "DescAmnt: Debit : ");
            Run("pick PickOfRegion All", "tap forward");
            Shows("currGroup: Friends", "row 1: 2025/01/14 | 20.00 | Sami");
            // The debit balances of the list, each by WhatsApp.
            Run("tap back", "tap sms", "answer ارسال الأرصدة المدينة");
            Assert.Single(Regex.Matches(Screen, @"\* link: "));
            Shows("* link: https://api.whatsapp.com/send?phone=967777&text=You owe : -145.00 US Dollar");
            Run("pick pickOfCUR EUR");
            Shows("CurrType: Euro", "list list: 1 rows", "row 1: 2025/01/15 | 40.00 | Ali", "Amnt: 40.00");
            // The popup reached by typing om lists Omar; choosing him narrows the list to his 300.
            Run("pick pickOfCUR USD", "enter Searchbar", "type search om", "tap row 1");
            Shows("search Searchbar: \"Omar\"", "list list: 1 rows", "Amnt: 300.00");
            // Tapping a row offers SMS or WhatsApp: SMS turns Omar's leading 00 into +, while
            // WhatsApp drops it.
            Assert.Contains("* sms: +967888: Owed to you : 300.00 US Dollar", Run("tap row 1", "answer SMS"));
            Assert.Contains("* link: https://api.whatsapp.com/send?phone=967888&text=Owed to you : 300.00 US Dollar", Run("tap row 1", "answer WhatsApp"));
        }

        [Fact]
        public void TotalReportFlipsTheFundAndLabelsTheCapitalCredit()
        {
            Start();
            using (var db = Db())
            {
                // Fund (user 1) is set to 70 and Equity capital (user 2) to -200. The fund's total
                // comes out as -70 labelled Debit, while capital's -200 is labelled Credit.
                db.Execute("update Account set AccBalance = 70 where UserId = 1");
                db.Insert(new Account { UserId = 2, CurrencyId = 1, AccBalance = -200, AccOpenDate = "2025-01-01" });
            }
            OpenReport(total: true);
            // The search ignores case: FUND finds the Fund account.
            Run("enter Searchbar", "type search FUND", "tap row 1");
            Shows("currGroup: Fund", "row 1: 70.00 | Fund", "Amnt: -70.00", "DescAmnt: Debit : ");
            Run("enter Searchbar", "type search capital", "tap row 1");
            Shows("currGroup: Equity capital", "Amnt: -200.00", "DescAmnt: Credit : ");
        }

        [Fact]
        public void ReportPdfsCarryTheCompanyLogoAndFooterInEnglishAndArabic()
        {
            Start();
            Seed();
            string logo = Path.Combine(Device, "logo.png");
            using (var bitmap = new SKBitmap(60, 30))
            using (var data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
            {
                File.WriteAllBytes(logo, data.ToArray());
            }
            Run("drawer open", "tap Company information", "type _AccName Acme Trading", "type _PhoneNO 0177", "type _Note Main st", "tap Save",
                "drawer open", "tap Logo", "answer OK", "file " + logo, "drawer close", "tap lbl6", "type EReportFooter Thanks for your business");
            Start();
            OpenReport();
            Run("tap _pdf", "answer detail");
            Shows("* intent: android.intent.action.VIEW", "type=application/pdf");
            string text = Pdf(out string path);
            foreach (string line in new[] { "Acme Trading", "Main st", "0177", "From date: 2025-01-10", "Opening balance = -100.00", "Detailed report# Customers(All)- US Dollar",
                "Credit difference: 250.00 US Dollar", "Current Balance : Credit : 155.00 US Dollar", "Thanks for your business", "Page 1 of 1" })
            {
                Assert.Contains(line, text);
            }
            // Left to right: details, then the name and the date.
            Assert.Matches(@"first day +30\.00 +\.00 +Ali +2025/01/10", text);
            Assert.Matches(@"\b92 +46\b", Tool("pdfimages", "-list", path));
            Assert.EndsWith("SmartAcc/detail.pdf", path);
            Run("tap MBack");
            OpenReport(total: true);
            Run("tap _pdf", "answer total");
            Assert.Matches(@"(?s)Acme Trading.*Account balances # Customers # US Dollar.*2025/01/12 +300\.00 +Omar.*Credit : 155\.00 US Dollar.*Page 1 of 1", Pdf());

            // Switching to Arabic needs a restart; the same reports are then checked in their
            // right-to-left layout.
            Run("drawer open", "tap Language", "answer Arabic", "answer OK");
            Start();
            OpenReport();
            Run("tap _pdf", "answer تفصيلي");
            text = Pdf(out path);
            foreach (string line in new[] { "Acme Trading", "تقرير تفصيلي", "الرصيد الافتتاحي", "250.00", "155.00", "Thanks for your business", "Page 1 of 1" })
            {
                Assert.Contains(line, text);
            }
            // Right to left: the date, the name, then the details at the right, in the widest
            // column.
            Assert.Matches(@"2025/01/10 +Ali +00\. +30\.00 +first day", text);
            Assert.Matches(@"Omar +00\. +300\.00 +omar pays the january bill", text);
            Assert.Matches(@"\b92 +46\b", Tool("pdfimages", "-list", path));
            Run("tap MBack");
            OpenReport(total: true);
            Run("tap _pdf", "answer إجمالي");
            // In the Arabic total report the row reads name, balance, then date.
            Assert.Matches(@"(?s)أرصدة الحسابات.*Omar +300\.00 +2025/01/12.*155\.00", Pdf());
            // The voucher's labels stand right of their values.
            Run("tap MBack");
            OpenReport();
            // Follows the voucher route of VoucherPdfIsSavedAndShared, with its choices picked by
            // their Arabic labels.
            Run("tap row 2", "answer مشاركة كملف PDF", "tap استعراض");
            Assert.Matches(@"(?s)سند قبض.*Omar +استلمنا من.*300\.00 +مبلغ وقدره", Pdf());
        }

        [Fact]
        public void ReportPdfCountsItsPagesInEveryFooter()
        {
            Start();
            Seed();
            using (var db = Db())
            {
                // Seventy more one-unit credits for Omar on January 16, inside the window, push
                // the report past one page.
                for (int i = 0; i < 70; i++)
                {
                    Entry(db, 4, "2025-01-16", 0, 1, 1, "row " + i);
                }
            }
            OpenReport();
            Run("tap _pdf", "answer long");
            string[] pages = Pdf().Split('\f').SkipLast(1).ToArray();
            Assert.True(pages.Length > 1);
            for (int i = 0; i < pages.Length; i++)
            {
                // Each page's footer ends with its own number and the total, e.g. Page 1 of 2 on
                // the first of two pages.
                Assert.Matches($@"- By Smart Accountant +Page {i + 1} of {pages.Length}\s*$", pages[i]);
            }
        }

        [Fact]
        public void AccountStatementPdfFromTheAccountPageAndFromNewTransaction()
        {
            Start();
            Seed();
            Run("tap lbl2", "tap row 1", "tap _Pdf", "answer statement");
            string text = Pdf();
            // A running balance from zero, and the account's stored balance at the end.
            foreach (string line in new[] { "Account name :- Ali", "Phone number :- 00967777", "Current debit balance: -145.00 US Dollar" })
            {
                Assert.Contains(line, text);
            }
            // Ali's dollar entries in date order, from zero: -100, then +30 gives -70, -80 gives
            // -150, and +5 gives -145, the stored balance.
            Assert.Matches(@"(?s)-100\.00 .*old debt.*-70\.00 .*first day.*-150\.00 .*last day.*-145\.00 .*after", text);
            // From New Transaction, the account is found by typing Al and the statement comes from
            // its menu item; its text must equal the first PDF's.
            Run("tap Home", "tap lbl5", "type AccNameList Al", "tap row 1 _ListView", "tap MenuItem2", "answer statement2");
            Assert.Equal(text, Pdf());
        }

        [Fact]
        public void VoucherPdfIsSavedAndShared()
        {
            Start();
            Seed();
            OpenReport();
            // Row 3 is Ali's 80 debit of January 20, which gives a payment voucher.
            Run("tap row 3", "answer Share as PDF");
            Shows("== modal VoucherPage: Payment voucher ==");
            Run("tap Browse");
            Assert.Matches(@"(?s)Payment voucher.*Ali.*80\.00.*last day.*Page 1 of 1", Pdf());
            // Sharing asks for a file name; voucher3 becomes SmartAcc/voucher3.pdf, which is sent
            // through the Android chooser.
            Run("tap Share", "answer voucher3");
            Assert.Contains("* intent: chooser \"SmartAccountant\" for: android.intent.action.SEND type=application/pdf", Screen);
            Assert.Matches(@"(?s)Payment voucher.*Ali.*80\.00", Pdf(out string path));
            Assert.EndsWith("SmartAcc/voucher3.pdf", path);
        }

        [Fact]
        public void BalancesByCurrencyAndTheirPdf()
        {
            Start();
            Seed();
            // After an Excel export of the account, the PDF keeps its own name.
            Run("tap lbl2", "tap row 1", "tap ExcelFile", "answer Ali", "tap fstanding", "answer Financial position");
            Shows("== SOptions: Financial position ==", "group: US Dollar", "row 1: -145.00 |", "group: Euro", "row 2: 40.00 |");
            Run("tap PDF.png");
            Assert.Matches(@"(?s)Financial position # Ali # Customers.*2025/01/21 +-145\.00 +US Dollar.*2025/01/15 +40\.00 +Euro", Pdf(out string path));
            Assert.EndsWith("SmartAcc/SmartAccRep.pdf", path);
        }

        [Fact]
        public void AppTextBackupAndEntryAreSharedThroughTheChooser()
        {
            Start();
            // Everything is entered through the screens: account Ali with phone 777, then an entry
            // of 30 with the note first day, dated today.
            Run("tap lbl1", "type _Name Ali", "type _Phone 777", "tap btn", "answer OK", "tap lbl2", "answer No", "tap Ali", "tap btnAdd", "type _Amnt 30", "type _Note first day", "tap btn1", "tap Home");
            Run("drawer open", "tap Share the app");
            Shows("* intent: chooser \"Smart Accountant\" for: android.intent.action.SEND type=text/plain android.intent.extra.TEXT=\"Hi...");
            // Cancelling the save-as screen still shares the timestamped backup through the
            // chooser, with the subject SAccBackup.
            Run("drawer close", "tap _Backup", "file cancel", "answer OK");
            var backup = Regex.Match(Screen, @"chooser ""SmartAccountant"" .*STREAM=\S+ \(file ([^)]+SmartAcc/Backup/\d+SmartAccnt\.db3)\).*SUBJECT=""SAccBackup""");
            Assert.True(File.Exists(backup.Groups[1].Value));
            Run("tap lbl3", "tap btn1", "tap row 1", "answer Share as text");
            // The shared text dates the entry in yyyyMMdd form.
            Shows($"android.intent.extra.TEXT=\"Date :{DateTime.Today:yyyyMMdd} /Owed to you: 30.00 US Dollar / Details : first day\"");
        }

        [Fact]
        public void SearchFindsAnAccountByPartOfItsNameAndTheReportFollowsItById()
        {
            Start();
            Seed();
            using (var db = Db())
            {
                // A second Ali (user 6, group 2) and an entry for user 2, Equity capital, test
                // lookup by id rather than by name.
                db.Insert(new User { Name = "Ali", Phone = "00967555", UserGroupId = 2 });
                Entry(db, 6, "2025-01-12", 0, 7, 1, "other ali");
                Entry(db, 2, "2025-01-11", 0, 500, 1, "capital in");
            }
            OpenReport();
            // The first focus only arms the search; the search key then opens the popup.
            Run("tap Searchbar", "enter Searchbar", "type search xyz");
            Shows("== popup Search ==", "list list: 0 rows");
            Run("outside", "enter Searchbar", "type search aL");
            // aL matches Equity capital and both Alis regardless of case; row 3 is the second Ali.
            Shows("== popup Search ==", "list list: 3 rows", "row 1: Equity capital", "row 2: Ali", "row 3: Ali");
            // The second Ali's entries only, though both share the name.
            Run("tap row 3");
            Shows("search Searchbar: \"Ali\"", "currGroup: Friends", "list list: 1 rows", "row 1: other ali | 7.00", "Amnt: 7.00");
            // A type and then a date keep the same rows of the searched account.
            Run("enter Searchbar", "type search CAP", "tap row 1", "pick pickOfType Expenses");
            Shows("currGroup: Equity capital", "row 1: capital in | 500.00");
            // Moving the end date to January 25 keeps the January 11 capital entry as the only
            // row, with its 500 as the credit total.
            Run("date _DateTo 2025-01-25");
            Shows("list list: 1 rows", "row 1: capital in | 500.00", "FCredit: 500.00");
        }
    }
}
