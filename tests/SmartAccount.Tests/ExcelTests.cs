/*
 * Tests the Excel export of the report and the statement and the Excel import. Customer and Entry
 * insert users, accounts and transactions straight into the device database before the app is
 * driven. Workbook builds the input files with NPOI. Opened reads back the workbook the app last
 * asked the device to show, taking its path from the VIEW intent in Screen and rendering each cell
 * as text. CloseWithoutChoice lets a test dismiss a picker, which no typed command can do.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using SmartAccount.Models;
using SmartAccount.Setting;
using Xamarin.Forms;
using Xunit;

namespace SmartAccount.Tests
{
    /// <summary>Excel export of the report and the statement, and the Excel import.</summary>
    public class ExcelTests : AppTest
    {
        /// <summary>Adds a customer with a USD account; returns its user id.</summary>
        private int Customer(string name, string phone, decimal balance = 0, params Transaction[] entries)
        {
            // The connection is disposed when the method returns, after every insert.
            using var db = Db();
            // Insert gives the user its new Id, which the account and the entries below use.
            var user = new User { Name = name, Phone = phone, UserGroupId = 1 };
            db.Insert(user);
            db.Insert(new Account { UserId = user.Id, CurrencyId = 1, AccBalance = balance, AccOpenDate = "2024/01/01", LabelColor = "Green" });
            foreach (var entry in entries)
            {
                // Every entry is tied to this user, currency 1 and type 1, whatever the caller
                // set.
                entry.UserId = user.Id;
                entry.CurrencyId = 1;
                entry.TranTypeId = 1;
                db.Insert(entry);
            }
            return user.Id;
        }

        private static Transaction Entry(string date, decimal credit, decimal debit, string note) =>
            new Transaction { TranDate = DateTime.Parse(date), Credit = credit, Debit = debit, Note = note };

        /// <summary>The workbook the device was last asked to open, as the text of its cells.</summary>
        private string[][] Opened()
        {
            // The last VIEW intent wins, so a second export in the same test reads its own file;
            // group 1 is the path inside "(file ...)".
            var path = Regex.Matches(Screen, @"\* intent: android\.intent\.action\.VIEW .*\(file (.+?\.xlsx)\) type=application/vnd\.ms-excel").Last().Groups[1].Value;
            using var stream = File.OpenRead(path);
            var sheet = WorkbookFactory.Create(stream).GetSheetAt(0);
            // An invariant-culture DataFormatter renders cells as Excel would show them, for
            // example 30 as "30.00" under its number format, whatever the test machine's culture.
            var shown = new DataFormatter(System.Globalization.CultureInfo.InvariantCulture);
            // Rows run from 0 to LastRowNum; a row the sheet lacks becomes an empty array, so
            // indexes still match sheet rows.
            return Enumerable.Range(0, sheet.LastRowNum + 1)
                .Select(r => sheet.GetRow(r)?.Cells.Select(c => shown.FormatCellValue(c)).ToArray() ?? new string[0]).ToArray();
        }

        /// <summary>Writes a workbook (.xls or .xlsx) to pick; "d:" cells are dates, "n:" numbers.</summary>
        private string Workbook(string name, params string[][] rows)
        {
            // The extension picks the format: .xls gives an HSSF workbook, anything else XSSF.
            IWorkbook book = name.EndsWith(".xls") ? new HSSFWorkbook() : new XSSFWorkbook();
            var sheet = book.CreateSheet("S");
            var date = book.CreateCellStyle();
            date.DataFormat = book.CreateDataFormat().GetFormat("yyyy/mm/dd");
            for (int r = 0; r < rows.Length; r++)
            {
                var row = sheet.CreateRow(r);
                for (int c = 0; c < rows[r].Length; c++)
                {
                    string v = rows[r][c];
                    // An empty string leaves the cell uncreated, so the sheet has a blank there
                    // rather than an empty text.
                    if (v == "")
                        continue;
                    var cell = row.CreateCell(c);
                    if (v.StartsWith("d:"))
                    {
                        // "d:2024-03-01" is stored as a date cell shown as yyyy/mm/dd; "n:50"
                        // becomes the number 50.0.
                        cell.SetCellValue(DateTime.Parse(v.Substring(2)));
                        cell.CellStyle = date;
                    }
                    else if (v.StartsWith("n:"))
                        cell.SetCellValue(double.Parse(v.Substring(2)));
                    else
                        cell.SetCellValue(v);
                }
            }
            string path = Path.Combine(Device, name);
            using (var file = File.Create(path))
                book.Write(file);
            return path;
        }

        /// <summary>Closes a picker the app opened, without a choice (a typed command has no way to).</summary>
        private void CloseWithoutChoice(string name)
        {
            // The cast to IElementController allows setting the read-only focus property; focusing
            // and then unfocusing the picker on the main thread acts as opening and closing it
            // with nothing chosen.
            var picker = (IElementController)Phone.Controls.First(c => c.Name == name).Element;
            Phone.Main.Run(() =>
            {
                picker.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                picker.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            });
            // "screen" refreshes Screen after the change made outside a command.
            Run("screen");
        }

        [Fact]
        public void ReportExcelButtonSavesAndOpensTheDetailedReport()
        {
            Start();
            // The stored balance 70 equals the credit of 100 on 2024/03/01 less the debit of 30 on
            // 2024/03/05.
            Customer("Ali", "777", 70, Entry("2024-03-01", 100, 0, "first"), Entry("2024-03-05", 0, 30, "second"));
            // lbl3 opens the report; the range starts 2024/03/02, and "Rep" answers the prompt for
            // the file name.
            Run("tap lbl3", "tap btn1", "date _DateFrom 2024-03-02", "date _DateTo 2024-12-31", "tap ExcelFile", "answer Rep");

            Assert.Contains("SmartAcc/Rep.xlsx", Screen);
            Assert.Contains("== Report ==", Screen);
            var rows = Opened();
            Assert.Equal("From date: 2024/03/02", rows[1][0]);
            // The opening balance is the 100 credited before the From date.
            Assert.Equal("Opening balance = 100.00 US Dollar", rows[3][0]);
            Assert.Equal(new[] { "Date", "Phone", "Debit", "Credit", "Name", "Details" }, rows[5]);
            // Only the 2024/03/05 entry falls in the range.
            Assert.Equal(new[] { "2024/03/05", "777", "30.00", "0.00", "Ali", "second" }, rows[6]);
            Assert.Equal(new[] { "Total of transactions : ", "", "30.00", "0.00" }, rows[7].Take(4));
            // The range's credit minus its debit: 0 - 30 = -30.
            Assert.Equal("Debit difference: -30.00 US Dollar", rows[8][0]);
            // The current balance is the account's stored 70, not a sum over the range.
            Assert.Equal("Current Balance : Credit : 70.00 US Dollar", rows[9][0]);
            Assert.Equal(10, rows.Length);
        }

        [Fact]
        public void StatementExcelRunsTheBalanceToTheAccountBalance()
        {
            Start();
            // Entries inserted out of date order are listed by date; the running balance goes 100,
            // then 100 - 30 = 70, matching the stored balance.
            Customer("Ali", "777", 70, Entry("2024-03-05", 0, 30, "second"), Entry("2024-03-01", 100, 0, "first"));
            Run("tap lbl2", "tap row 1", "tap ExcelFile", "answer Ali");

            Assert.Contains("SmartAcc/Ali.xlsx", Screen);
            var rows = Opened();
            Assert.Equal("Account name :  Ali", rows[1][0]);
            Assert.Equal(new[] { "Date", "Phone", "Debit", "Credit", "Balance", "Details" }, rows[5]);
            Assert.Equal(new[] { "2024/03/01", "777", "0.00", "100.00", "100.00", "first" }, rows[6]);
            Assert.Equal(new[] { "2024/03/05", "777", "30.00", "0.00", "70.00", "second" }, rows[7]);
            Assert.Equal(new[] { "Total of transactions : ", "", "30.00", "100.00" }, rows[8].Take(4));
            Assert.Equal("Current credit balance: 70.00 US Dollar", rows[9][0]);

            // The same statement from the new-transaction page's toolbar, under its own name.
            Run("tap Home", "tap lbl5", "type AccNameList Ali", "tap row 1", "tap MenuItem1", "answer Ali2");
            Assert.Contains("SmartAcc/Ali2.xlsx", Screen);
            // The second export has the same cells as the first.
            Assert.Equal(rows, Opened());
        }

        [Fact]
        public void ImportBooksTheMatchedRowsUnderTheDocumentNumber()
        {
            Start();
            // Ali holds a stored balance of 5; Bob and Bill share phone 888.
            int ali = Customer("Ali", "777", 5);
            Customer("Bob", "888");
            int bill = Customer("Bill", "888");
            // A saved default currency that names none of the currencies gives way to the first.
            Settings.DefCurrency = "EUR";
            // Rows match Ali by 777, the shared 888 twice, and 555, which has no account.
            var file = Workbook("in.xlsx",
                new[] { "d:2024-03-01", "777", "n:0", "n:50", "paid" },
                new[] { "d:2024-03-02", "888", "n:20", "n:0", "bought" },
                new[] { "d:2024-03-03", "555", "n:5", "n:0", "stranger" },
                new[] { "d:2024-03-04", "888", "n:9", "n:0", "undecided" });

            // Each row of the phone two accounts share asks which; a picker closed without a
            // choice drops the row.
            Run("tap lbl8", "tap Import from Excel", "file " + file, "answer OK", "pick PickUser Bill", "answer OK");
            // The second 888 row asks again; closing its picker drops that row.
            CloseWithoutChoice("PickUser");
            Assert.Contains("list: 2 rows", Screen);
            Assert.Contains("row 1: 2024/03/01 | 777 | .00 | 50.00 | paid", Screen);
            Assert.Contains("row 2: 2024/03/02 | 888 | 20.00 | .00 | bought", Screen);
            // The 555 row is counted as not found and not listed.
            Assert.Contains("Accounts not found(1)", Screen);
            // Save stays disabled until a document number is entered.
            Assert.Contains("button: Save [disabled]", Screen);

            Run("type \"Document number\" 12", "type \"\" 12", "tap Save");
            using (var db = Db())
            {
                // QTY carries the document number given at save time.
                var booked = db.Table<Transaction>().Where(t => t.QTY == 12).OrderBy(t => t.Id).ToList();
                // The first 888 row goes to Bill, the account picked, not to Bob.
                Assert.Equal(new[] { (ali, 50m, 0m, "paid"), (bill, 0m, 20m, "bought") },
                    booked.Select(t => (t.UserId, t.Credit, t.Debit, t.Note)));
                // The balance check set Ali's balance from his entries: 50, not the stored 5 + 50.
                Assert.Equal(50m, db.Table<Account>().Single(a => a.UserId == ali).AccBalance);
                // Bill's balance is his single debit of 20.
                Assert.Equal(-20m, db.Table<Account>().Single(a => a.UserId == bill).AccBalance);
            }

            // Search lists the booked rows again, without a Save button.
            Run("tap Search");
            Assert.Contains("list: 2 rows", Screen);
            Assert.DoesNotContain("button: Save", Screen);
        }

        [Fact]
        public void ImportSkipsTitleRowsReadsPlusAsZerosListsBadDatesAndStopsAtTheTotalsRow()
        {
            Start();
            // The stored phone is 00777, while the sheet writes +777.
            Customer("Ali", "00777");
            // An .xls file, so the HSSF path is read: a title row, a header row, a good row, a bad
            // date, the totals row and a row below it.
            var file = Workbook("in.xls",
                new[] { "Statement" },
                new[] { "Date", "Phone", "Debit", "Credit", "Details" },
                new[] { "d:2024-03-01", "+777", "", "n:10", "paid" },
                new[] { "someday", "+777", "n:4", "", "late" },
                new[] { "Total of transactions : ", "", "n:4", "n:10" },
                new[] { "d:2024-03-09", "+777", "n:1", "", "under the totals" });

            Run("tap lbl8", "tap Import from Excel", "file " + file);
            // Only the good row is listed; the bad date is reported separately.
            Assert.Contains("list: 1 rows", Screen);
            Assert.Contains("row 1: 2024/03/01 | 00777 | .00 | 10.00 | paid", Screen);
            // Zero not found: the row below the totals is never read.
            Assert.Contains("Accounts not found(0)", Screen);

            // A debit that is no number stops the import with its error; no row of that sheet is listed.
            var typo = Workbook("typo.xlsx", new[] { "d:2024-03-05", "+777", "n:3", "", "fine" }, new[] { "d:2024-03-06", "+777", "ten", "", "typo" });
            Run("tap Import from Excel", "file " + typo);
            Assert.Contains("== alert: Error ==", Screen);
            Run("answer OK");
            Assert.DoesNotContain("fine", Screen);

            // The errors button carries the count from the first import; the bad date sits at row
            // 4, column 1, counting from 1.
            Run("tap Errors(1)");
            Assert.Contains("picker ErrorItems: (Errors) [(4,1) Date Error]", Screen);

            // Dates are read alike on a device whose dates are not slash-separated.
            InRegion("de-DE", () =>
            {
                // A new app start, so the de-DE culture is in force from its first screen.
                Start();
                Run("tap lbl8", "tap Import from Excel", "file " + file);
                Assert.Contains("list: 1 rows", Screen);
                Assert.Contains("row 1: 2024/03/01 | 00777", Screen);
                Run("tap Errors(1)");
                Assert.Contains("picker ErrorItems: (Errors) [(4,1) Date Error]", Screen);
            });
        }

        [Fact]
        public void SaveIsRefusedWithoutAWholeDocumentNumberOrATypeAndImportStaysBehindTheTrialGate()
        {
            Start();
            int ali = Customer("Ali", "777");
            var file = Workbook("in.xlsx", new[] { "d:2024-03-01", "777", "n:0", "n:50", "paid" });
            // Document number 0 followed by "1x", which is not a whole number, so Save reports an
            // error.
            Run("tap lbl8", "tap Import from Excel", "file " + file, "type \"Document number\" 0", "type \"\" 1x", "tap Save");
            Assert.Contains("== alert: Error ==", Screen);
            Run("answer OK");
            using (var db = Db())
            {
                Assert.Empty(db.Table<Transaction>().ToList());
                // The balance is untouched, as no transaction was written.
                Assert.Equal(0m, db.Table<Account>().Single(a => a.UserId == ali).AccBalance);
            }
            // The row was not marked saved, so it is booked once the number is whole.
            Run("type 1x 7", "tap Save");
            using (var db = Db())
                Assert.Equal(50m, db.Table<Transaction>().Single(t => t.QTY == 7).Credit);

            // No transaction type: Save asks for one and books nothing.
            Start();
            using (var db = Db())
                db.DeleteAll<TranType>();
            Run("tap lbl8", "answer OK", "tap Import from Excel", "file " + file, "type \"Document number\" 0", "type \"\" 8", "tap Save");
            Assert.Contains("== alert: Select the transaction type ==", Screen);
            using (var db = Db())
                Assert.Equal(0, db.Table<Transaction>().Count(t => t.QTY == 8));

            // Past the trial's 100 vouchers, an app that is not activated picks no file.
            Start();
            // SERNO holds the count of vouchers used, as Seed in TransactionsTests sets it to 2
            // after two vouchers.
            Settings.SERNO = "101";
            Run("tap lbl8", "answer OK", "tap Import from Excel");
            Assert.DoesNotContain("file picker", Screen);
        }
    }
}
