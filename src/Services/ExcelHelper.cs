/*
 * Imports ledger rows from a user-picked Excel file and writes account or detail reports as Excel
 * files, using Spire.Xls for both directions. GetExcelFile copies the picked bytes to a fixed file
 * in the platform "drive" folder, loads it, and reads only the first sheet. It skips leading
 * non-date rows and turns each later row into an ExcelData with its validation errors, stopping at
 * the totals row. WriteToExcel builds a one-sheet workbook whose direction follows the language
 * setting, then hands it to AccountReport or DetailReport. Each of these fills fixed rows (info in
 * rows 2–5, header in row 6, data from row 7), saves the file and asks the platform to display it.
 */
using Plugin.FilePicker;
using Plugin.Settings;
using SmartAccount.Call;
using SmartAccount.Models;
using SmartAccount.Setting;
using Spire.Xls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SmartAccount.Services
{
    /// <summary>
    /// All members are static. DataList and Direction keep their values between calls, so two
    /// imports running at once would fill the same list.
    /// </summary>
    internal class ExcelHelper
    {
        /// <summary>
        /// The list GetExcelFile fills and returns. It is replaced at the start of each call, so a
        /// list returned earlier is not changed by a later import.
        /// </summary>
        private static List<ExcelData> DataList;
        /// <summary>
        /// GetExcelFile sets this to 2 when the imported first sheet is right-to-left and to 1
        /// otherwise. WriteToExcel does not read it; it uses _Direction.
        /// </summary>
        internal static int Direction = 1;

        /// <summary>
        /// Returns the parsed rows, an empty list when the pick is cancelled, or null after an
        /// alert for an empty file, a wrong extension or any exception inside the pick-and-read
        /// block. Exceptions from getting the folder or checking permissions are raised to the
        /// caller by the outer catch.
        /// </summary>
        async public static Task<List<ExcelData>> GetExcelFile()
        {
            try
            {
                string targetFile = "";
                string[] ext = { "xlsx", "xls" };

                // The list is rebuilt on every call. A cancelled pick returns an empty list rather
                // than null, while the empty-file and wrong-extension paths and a failed read
                // return null.
                DataList = new List<ExcelData>();
                // The picked file is copied into this folder before Spire loads it. The permission
                // check runs before the picker opens.
                var targetPath = DependencyService.Get<ISALocHelper>().GetPath("drive");
                DependencyService.Get<ISALocHelper>().checkperm();

                try
                {
                    var result = await CrossFilePicker.Current.PickFile();
                    if (result != null)
                    {

                        var filename = result.FileName;
                        var excelBinary = result.DataArray;
                        // A picked file with no bytes stops here with an alert, before any file is
                        // written.
                        if(excelBinary.Length==0)
                        {
                            await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), "No Data found" , App._resourceApp.GetString("ok"));
                            return null;
                        }

                        // Takes the text after the last dot, lower-cased: "Book1.XLSX" gives
                        // "xlsx". A name with no dot gives LastIndexOf -1, so the whole name is
                        // compared and fails the check.
                        var filext = filename.Substring(filename.LastIndexOf(".") + 1).ToLower();
                        if (!ext.Contains(filext))
                        {
                            await Application.Current.MainPage.DisplayAlert("Error", "This file is not Excel file", App._resourceApp.GetString("ok"));
                            return null;
                        }
                                               
                        // The copy always has the same name per extension. Deleting it first
                        // matters because FileMode.OpenOrCreate does not truncate: a shorter new
                        // file would otherwise keep the old file's trailing bytes.
                        targetFile = Path.Combine(targetPath, string.Format("ExcelFile.{0}", filext));
                        if (File.Exists(targetFile))
                        {
                            File.Delete(targetFile);
                        }

                        using (var fstr = new FileStream(targetFile, FileMode.OpenOrCreate))
                        {
                            fstr.Write(excelBinary, 0, excelBinary.Length);
                        }

                        // The workbook is disposed at the end of the block, on both the early
                        // returns and the normal path.
                        using (var book = new Workbook())
                        {
                            book.DefaultFontName = "Arial";
                            book.LoadFromFile(targetFile);
                            if (book == null)
                            {
                                return null;
                            }

                            if (book.Worksheets.Count == 0)
                            {
                                return null;
                            }

                            // Only the first worksheet is read; any other sheets in the file are
                            // ignored.
                            Worksheet sheet = book.Worksheets[0];
                            if (sheet.IsRightToLeft)
                            {
                                ExcelHelper.Direction = 2;
                            }
                            else
                            {
                                ExcelHelper.Direction = 1;
                            }

                            // Rows and columns count the sheet's used range, so row index 0 below
                            // is the first used row, not necessarily sheet row 1.
                            CellRange range = sheet.Range;
                            int cols = range.Columns.Length;
                            int rows = range.Rows.Length;
                            // With six or more used columns, the description comes from the sixth
                            // column (index 5), as in the exported report where column 5 holds the
                            // balance. With five or fewer, it comes from the fifth column.
                            int det = (cols > 5 ? 5 : 4);//Details Column index

                            if (sheet!=null)//ArrangeTransaction In list
                            {
                                // index counts the non-date rows among the first six used rows
                                // that come before the first date row, so the scan below starts at
                                // the first transaction. Example: title, header, date, date...
                                // gives index 1, then 2, then lastdate stops counting, so index is
                                // 2. Rows whose first cell has no value are not counted. A sheet
                                // with no date in its first six rows keeps counting through all
                                // six.
                                int index = 0;
                                bool lastdate = false;
                                for (int j = 0; j < 6; j++)
                                {
                                    if (j + 1 <= rows)
                                    {
                                        if (sheet.Range.Rows[j].CellList[0]?.Value != null)
                                        {
                                            if (!ExcelHelper.IsDateTime(sheet.Range.Rows[j].CellList[0]?.DateTimeValue.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture)))
                                            {
                                                if (!lastdate)
                                                    index = 1 + index;
                                            }
                                            else
                                                lastdate = true;
                                        }
                                    }
                                }

                                // The totals row is recognised only by an exact match of its first
                                // cell with this label, in the sheet's own direction. Any other
                                // wording is imported as a transaction row. The totals row ends
                                // the entries: the difference and balance rows an exported report
                                // puts under it are not read.
                                string totaltr = (sheet.IsRightToLeft ? "إجمالي العمليات : " : "Total of transactions : ");
                                // Row i is turned into one ExcelData until the totals row or the
                                // end of the used range.
                                for (int i = index; i < rows; i++)
                                {
                                    StringBuilder str = new StringBuilder();
                                    // An exact string comparison of the cell's raw value. Extra
                                    // spaces or different wording do not match.
                                    if (sheet.Range.Rows[i].CellList[0].Value != (totaltr))
                                    {
                                        // A non-date cell yields "0001/01/01" or null here, and
                                        // IsDateTime rejects both, so the row gets a date error.
                                        if (string.IsNullOrEmpty(sheet.Range.Rows[i].CellList[0].DateTimeValue.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture)) || !ExcelHelper.IsDateTime(sheet.Range.Rows[i].CellList[0].DateTimeValue.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture)))
                                        {
                                            // The position in the message is (used-range row
                                            // number, column number), 1-based. Row index 4 gives
                                            // "(5,1) Date Error". Later errors start with " &" so
                                            // they join onto this text.
                                            str.Append(string.Format("({0},1) Date Error", i + 1));
                                        }
                                        // A leading "+" becomes "00" before the numeric check, so
                                        // "+9665..." is tested as "009665...". IsNumeric accepts
                                        // any text that parses as a double, including separators
                                        // and signs.
                                        string phone = sheet.Range.Rows[i].CellList[1].Value?.Replace("+", "00").ToString();
                                        if (string.IsNullOrEmpty(phone) || !ExcelHelper.IsNumeric(phone))
                                        {
                                            str.Append(string.Format(" &({0},2) Phone Error", i + 1));
                                        }
                                        // Debit is column 3 and credit is column 4. Both being
                                        // above zero is an error, while both zero is accepted.
                                        // This check reads the cells' Value, while the stored
                                        // amounts below read NumberText.
                                        if (Amount(sheet.Range.Rows[i].CellList[2].Value) > 0 && Amount(sheet.Range.Rows[i].CellList[3].Value) > 0)
                                        {
                                            str.Append(string.Format(" &({0},3-4) Credit and Debit Error # The value of one of them must be zero ", i + 1));
                                        }

                                        // The row is added even when its error text is not empty,
                                        // so the caller can show each problem next to its row.
                                        // An empty debit or credit cell reads as 0. Amount throws
                                        // on a non-numeric debit or credit cell. The surrounding
                                        // catch then ends the scan, shows the error and returns
                                        // null, so no part of the sheet is imported.
                                        DataList.Add(new ExcelData
                                        {
                                            Date = sheet.Range.Rows[i].CellList[0]?.DateTimeValue.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture),
                                            Phone = sheet.Range.Rows[i].CellList[1]?.Value?.Replace("+", "00"),
                                            Debit = Amount(sheet.Range.Rows[i].CellList[2]?.NumberText),
                                            Credit = Amount(sheet.Range.Rows[i]?.CellList[3]?.NumberText),
                                            Description = sheet.Range.Rows[i].CellList[det]?.Text,
                                            Error = str.ToString()
                                        });
                                    }
                                    else
                                        break;
                                }
                            }
                         
                            // A sheet with used rows but no imported rows, for example when the
                            // first used row is the totals row, shows this alert. The empty list
                            // is still returned.
                            if (DataList.Count()==0 && rows > 0)
                            {
                                await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), "Check Column Format ", App._resourceApp.GetString("ok"));
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while copying, loading or scanning ends the import. No partial
                    // list is returned.
                    await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
                    return null;
                }

                return DataList;
            }
            catch (Exception ex)
            {
                // Rethrows exceptions from the setup steps above the inner try to the caller.
                throw ex;
            }

        }

        /// <summary>
        /// The type decides the report. For Account, trans must hold the user, transactions,
        /// account, currency and company info at positions 0–4. For detail reports, it must hold
        /// the transactions and a RepClass at 0–1. A failure in either report is shown as an alert
        /// here.
        /// </summary>
        async public static Task WriteToExcel(List<object> trans, ExcelReport type)
        {
            try
            {
                var strFileName = App.ReportFileName ?? "ExcelSmartAcc.xlsx";
                // The report is written to the SmartAcc subfolder of the platform "drive" folder,
                // under App.ReportFileName or the default name.
                var targetPath = DependencyService.Get<ISALocHelper>().GetPath("drive") + "/SmartAcc/" + strFileName;

                var book = new Workbook();
                book.DefaultFontName = "Arial";

                Worksheet sheet1 = book.Worksheets[0];//sheet1 = worksheet
                sheet1.AllocatedRange.AutoFitRows();
                sheet1.Name = "SmartAccountant";

                // The sheet direction follows the app language setting, not the direction of the
                // last imported file.
                if (ExcelHelper._Direction == 2)
                {
                    sheet1.IsRightToLeft = true;
                }
                else
                {
                    sheet1.IsRightToLeft = false;
                }
                Worksheet sheet2 = book.Worksheets[1];
                // Removing index 1 twice takes out the second sheet and then the one that shifted
                // into its place, leaving sheet1 as the only sheet.
                book.Worksheets[1].Remove();
                book.Worksheets[1].Remove();
                // Any type other than Account and default(ExcelReport) gets the detail layout. For
                // default(ExcelReport), unless that value is Account, nothing is built or saved.
                if (type == ExcelReport.Account)
                {
                    AccountReport(trans, sheet1, book, targetPath);
                }
                else if (type != default(ExcelReport))
                {
                    DetailReport(trans, sheet1, book, targetPath);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from AccountReport arrive here. DetailReport catches its own
                // exceptions, so its failures show no alert.
                await Application.Current.MainPage.DisplayAlert("Error", ex.Message, "OK");
            }
        }

        /// <summary>
        /// 2 means right-to-left and 1 means left-to-right. With no saved language, the device flow
        /// direction decides. Otherwise only "ar" gives 2.
        /// </summary>
        private static int _Direction
        {
            get
            {
                if (string.IsNullOrEmpty(Settings.language))
                {
                    return (Device.FlowDirection == FlowDirection.RightToLeft ? 2 : 1);
                }

                return (Settings.language == "ar" ? 2 : 1);
            }
        }

        /// <summary>
        /// Only checks the formatted text: null, empty or the DateTime.MinValue form "0001/01/01"
        /// count as no date, and anything else counts as a date.
        /// </summary>
        private static bool IsDateTime(string text)
        {
            try
            {
                if (string.IsNullOrEmpty(text) || text == "0001/01/01")
                    return (false);

                return (true);
            }
            catch
            {
                return (false);
            }
        }

        /// <summary>
        /// Convert.ToString of null gives an empty string, which fails to parse, so null returns
        /// false. Parsing uses the invariant culture with NumberStyles.Any, so "1,234.5" and "(12)"
        /// also pass.
        /// </summary>
        public static bool IsNumeric(Object Expression)
        {
            var isNum = Double.TryParse(Convert.ToString(Expression), NumberStyles.Any, NumberFormatInfo.InvariantInfo, out _);
            return isNum;
        }

        /// <summary>
        /// A debit or credit cell as a number; an empty cell is 0.
        /// </summary>
        private static decimal Amount(string text)
        {
            // decimal.Parse without a culture uses the thread's current culture, so the decimal
            // and group separators a cell may use depend on the device locale.
            return (string.IsNullOrEmpty(text) ? 0 : decimal.Parse(text));
        }

        #region Excel Report
        /// <summary>
        /// Layout: rows 2–5 hold account info, row 6 holds the header, and one row per transaction
        /// follows from row 7. A totals row and a current-balance row come after them. strFileName
        /// is the full target path. A wrong type at any trans position throws InvalidCastException,
        /// which WriteToExcel's catch shows.
        /// </summary>
        private static void AccountReport(List<object> trans, Worksheet sheet1, Workbook book, string strFileName)
        {
            User user = null;
            List<SmartAccount.Models.Transaction> lsttrans = null; Account account = null;
            Company_INFO com = (Company_INFO)trans[4];
            user = (User)trans[0];
            lsttrans = (List<SmartAccount.Models.Transaction>)trans[1];
            account = (Account)trans[2];
            var curr = (string)trans[3];

            sheet1.Range[2, 1].Value2 = App._resourceApp.GetString("accName") + " :  " + user.Name;
            // AccOpenDate must be a string DateTime.Parse accepts under the current culture;
            // otherwise the report stops here.
            sheet1.Range[3, 1].Value2 = App._resourceApp.GetString("OpenDate") + DateTime.Parse(account.AccOpenDate).ToString("yyyy/MM/dd");
            sheet1.Range[4, 1].Value2 = App._resourceApp.GetString("_Phone") + " :  " + user.Phone;
            sheet1.Range[5, 1].Value2 = App._resourceApp.GetString("Address") + " :  " + user.Address;

            sheet1.Range[6, 1].Value2 = App._resourceApp.GetString("Date");
            sheet1.Range[6, 2].Value2 = App._resourceApp.GetString("_Phone");
            sheet1.Range[6, 3].Value2 = App._resourceApp.GetString("_debit");
            sheet1.Range[6, 4].Value2 = App._resourceApp.GetString("_credit");
            sheet1.Range[6, 5].Value2 = App._resourceApp.GetString("Bal");
            sheet1.Range[6, 6].Value2 = App._resourceApp.GetString("Details");
            // The running balance starts at 0, subtracts each debit and adds each credit, in list
            // order. Example: debit 100, then credit 30 gives -100, then -70, both shown in red. A
            // zero balance is green.
            decimal bal = 0;
            int i = 0;
            for (i = 0; i < lsttrans.Count; i++)
            {
                if (lsttrans[i].Debit != 0)
                    bal -= lsttrans[i].Debit;
                if (lsttrans[i].Credit != 0)
                    bal += lsttrans[i].Credit;

                if (bal >= 0)
                {
                    sheet1.Range[7 + i, 5].Style.Font.Color = System.Drawing.Color.Green;
                    sheet1.Range[7 + i, 5].Value2 = bal;
                    sheet1.Range[7 + i, 5].ConvertToNumber();
                    sheet1.Range[7 + i, 5].NumberFormat = Format;
                }
                else
                {
                    sheet1.Range[7 + i, 5].Style.Font.Color = System.Drawing.Color.Red;
                    sheet1.Range[7 + i, 5].Value2 = bal;
                    sheet1.Range[7 + i, 5].ConvertToNumber();
                    sheet1.Range[7 + i, 5].NumberFormat = Format;
                }
                sheet1.Range[7 + i, 5].HorizontalAlignment = HorizontalAlignType.Center;


                // The date's time part is dropped, and the cell shows yyyy/MM/dd while still
                // holding a date value.
                sheet1.Range[7 + i, 1].Value2 = lsttrans[i].TranDate.Date;
                sheet1.Range[7 + i, 1].HorizontalAlignment = HorizontalAlignType.Center;
                sheet1.Range[7 + i, 1].NumberFormat = "yyyy/MM/dd";

                // Every row shows the account owner's phone, since all rows belong to one account.
                sheet1.Range[7 + i, 2].Value2 = user.Phone;
                sheet1.Range[7 + i, 2].HorizontalAlignment = HorizontalAlignType.Center;


                sheet1.Range[7 + i, 3].Value2 = lsttrans[i].Debit;
                sheet1.Range[7 + i, 3].ConvertToNumber();
                sheet1.Range[7 + i, 3].NumberFormat = Format;
                sheet1.Range[7 + i, 3].Style.Font.Color = System.Drawing.Color.Red;
                sheet1.Range[7 + i, 3].HorizontalAlignment = HorizontalAlignType.Center;

                sheet1.Range[7 + i, 4].Value2 = lsttrans[i].Credit;
                sheet1.Range[7 + i, 4].ConvertToNumber();
                sheet1.Range[7 + i, 4].NumberFormat = Format;
                sheet1.Range[7 + i, 4].HorizontalAlignment = HorizontalAlignType.Center;

                sheet1.Range[7 + i, 6].Value2 = lsttrans[i].Note;
                sheet1.Range[7 + i, 6].HorizontalAlignment = HorizontalAlignType.Center;
            }

            //lasetrow sum
            sheet1.Range[7 + i, 1].Value2 = App._resourceApp.GetString("Alltr");
            // After the loop, i equals the transaction count, so the totals row sits directly
            // under the last transaction. Three transactions fill rows 7–9, put totals in row 10
            // and the balance line in row 11.
            sheet1.Range[7 + i, 1, 7 + i, 2].Merge();
            sheet1.Range[7 + i, 1].Style.Font.Color = System.Drawing.Color.FromArgb(0x0, 0x76, 0xCA);
            sheet1.Range[7 + i, 1].HorizontalAlignment = HorizontalAlignType.Center;

            // The totals are plain sums of the list's debits and credits, independent of the
            // running balance column.
            sheet1.Range[7 + i, 3].Value2 = lsttrans.Sum(item => item.Debit);
            sheet1.Range[7 + i, 3].Style.Font.Color = System.Drawing.Color.Red;
            sheet1.Range[7 + i, 3].ConvertToNumber();
            sheet1.Range[7 + i, 3].NumberFormat = Format;
            sheet1.Range[7 + i, 3].HorizontalAlignment = HorizontalAlignType.Center;

            sheet1.Range[7 + i, 4].Value2 = lsttrans.Sum(item => item.Credit);
            sheet1.Range[7 + i, 4].Style.Font.Color = System.Drawing.Color.Green;
            sheet1.Range[7 + i, 4].ConvertToNumber();

            sheet1.Range[7 + i, 4].NumberFormat = Format;
            sheet1.Range[7 + i, 4].HorizontalAlignment = HorizontalAlignType.Center;

            sheet1.Range[7 + i, 1, 7 + i, 6].Style.Color = System.Drawing.Color.Yellow;
            // The closing line uses the account's stored balance, not the running balance computed
            // above. The sign chooses between the "curbalc" and "curbald" labels.
            if (account.AccBalance >= 0)
            {
                sheet1.Range[8 + i, 1].Value2 = App._resourceApp.GetString("curbalc") + String.Format(App.AmtFormat, account.AccBalance) + " " + curr;
                sheet1.Range[8 + i, 1].Style.Font.Color = System.Drawing.Color.White;
            }
            else
            {
                sheet1.Range[8 + i, 1].Value2 = App._resourceApp.GetString("curbald") + String.Format(App.AmtFormat, account.AccBalance) + " " + curr;
                sheet1.Range[8 + i, 1].Style.Font.Color = System.Drawing.Color.White;
            }
            sheet1.Range[8 + i, 1, 8 + i, 6].Merge();
            sheet1.Range[8 + i, 1, 8 + i, 6].Style.Color = System.Drawing.Color.FromArgb(0x0, 0x76, 0xCA);
            sheet1.Range[8 + i, 1].HorizontalAlignment = HorizontalAlignType.Center;


            //First Rows
            sheet1.Range[2, 1, 2, 6].Merge();
            // Rows 2–5 are merged across the six report columns so the info text is not cut off by
            // column widths.
            sheet1.Range[2, 1, 2, 6].Style.Font.Color = System.Drawing.Color.FromArgb(0x0, 0x76, 0xCA);

            sheet1.Range[3, 1, 3, 6].Merge();
            sheet1.Range[3, 1, 3, 6].Style.Font.Color = System.Drawing.Color.FromArgb(0x0, 0x76, 0xCA);

            sheet1.Range[4, 1, 4, 6].Merge();
            sheet1.Range[4, 1, 4, 6].Style.Font.Color = System.Drawing.Color.FromArgb(0x0, 0x76, 0xCA);

            sheet1.Range[5, 1, 5, 6].Merge();
            sheet1.Range[5, 1, 5, 6].Style.Font.Color = System.Drawing.Color.FromArgb(0x0, 0x76, 0xCA);

            sheet1.Range[6, 1, 6, 6].Style.Color = System.Drawing.Color.FromArgb(0x0, 0x76, 0xCA);
            sheet1.Range[6, 1, 6, 6].Style.Font.Color = System.Drawing.Color.White;
            sheet1.Range[6, 1, 6, 6].HorizontalAlignment = HorizontalAlignType.Center;
            //Styling rows
            for (int j = 6; j <= lsttrans.Count + 6; j++)
            {
                for (int k = 1; k <= 6; k++)
                {
                    // Borders cover the header row 6 through the last transaction row (6 + count).
                    // The totals and balance rows get no borders.
                    sheet1.Range[j, k].Style.Borders[BordersLineType.EdgeLeft].LineStyle = LineStyleType.Thin;
                    sheet1.Range[j, k].Style.Borders[BordersLineType.EdgeRight].LineStyle = LineStyleType.Thin;
                    sheet1.Range[j, k].Style.Borders[BordersLineType.EdgeTop].LineStyle = LineStyleType.Thin;
                    sheet1.Range[j, k].Style.Borders[BordersLineType.EdgeBottom].LineStyle = LineStyleType.Thin;
                }
            }
            //Auto fitting columns
            for (int l = 1; l <= 6; l++)
            {
                // Columns are fitted after all values are written, so widths match the final
                // content.
                sheet1.AutoFitColumn(l);
            }

            // The file is saved in the 2013 format to the full path, and the platform service then
            // opens it.
            book.SaveToFile(strFileName, ExcelVersion.Version2013);
            DependencyService.Get<GetPath>().DisplayExcel(strFileName);
        }

        /// <summary>
        /// With the Cent setting "1", amounts show two decimals, so 1234.5 shows as 1,234.50.
        /// Otherwise it shows as 1,235.
        /// </summary>
        private static string AmFormat
        {
            get
            {
                if (Settings.Cent == "1")
                    return ("#,##0.00");
                else
                    return ("#,##0");
            }
        }

        /// <summary>
        /// The number format every amount cell in both reports uses.
        /// </summary>
        private static string Format
        {
            get
            {
                return (AmFormat ?? "#,##0.00");
            }
        }

        /// <summary>
        /// Same row layout as AccountReport, with a period and an opening balance in rows 2–4 and a
        /// title in row 5. After the totals row come a difference row and a current-balance row.
        /// Any exception, such as a bad cast, an unparsable balance or a transaction without a
        /// User, ends the method silently, with no file saved or shown.
        /// </summary>
        private static void DetailReport(List<object> trans, Worksheet sheet1, Workbook book, string strFileName)
        {
            try
            {
                List<SmartAccount.Models.Transaction> lsttrans = null; RepClass _repClass = null;
                lsttrans = (List<SmartAccount.Models.Transaction>)trans[0];
                _repClass = (RepClass)trans[1];

                string _strtitle = string.Empty;
                decimal amt = 0;

                // With no search name, the title names the currency group. For the two account
                // names compared next, the group is left out of the title. Any other name gets
                // both name and group.
                if (string.IsNullOrEmpty(_repClass._searchName))
                {
                    _strtitle = App._resourceApp.GetString("Detailed") + "# " + _repClass.CurrGroup + "(" + _repClass.TrType + ")- " + _repClass.currency;
                }
                else
                    if (_repClass._searchName == App._resourceApp.GetString("Treasury") || _repClass._searchName == App._resourceApp.GetString("eqCapital"))
                    {
                        _strtitle = App._resourceApp.GetString("statacc") + " # " + _repClass._searchName + " (" + _repClass.TrType + ") - " + _repClass.currency;
                    }
                    else
                    {
                        _strtitle = App._resourceApp.GetString("statacc") + " # " + _repClass._searchName + " # " + _repClass.CurrGroup + " (" + _repClass.TrType + ") - " + _repClass.currency;
                    }
                // The opening balance is read from _initbal after the "=" and one more character.
                // "Balance = 150" gives "150". Convert.ToDecimal uses the current culture, and
                // unparsable text drops into the silent catch.
                amt = Convert.ToDecimal(_repClass._initbal.Substring(_repClass._initbal.IndexOf("=") + 2));

                sheet1.Range[2, 1].Value2 = App._resourceApp.GetString("frDate") + _repClass._fromDate.ToString("yyyy/MM/dd");
                sheet1.Range[3, 1].Value2 = App._resourceApp.GetString("toDate") + _repClass._toDate.ToString("yyyy/MM/dd");
                // The full _initbal text is shown, coloured green for a zero or positive amount
                // and red for a negative one.
                if (amt >= 0)
                {
                    sheet1.Range[4, 1].Value2 = _repClass._initbal + " " + _repClass.currency; ;
                    sheet1.Range[4, 1].Style.Font.Color = System.Drawing.Color.Green;
                }
                else
                {
                    sheet1.Range[4, 1].Value2 = _repClass._initbal + " " + _repClass.currency; ;
                    sheet1.Range[4, 1].Style.Font.Color = System.Drawing.Color.Red;
                }
                sheet1.Range[5, 1].Text = _strtitle;
                sheet1.Range[5, 1].HorizontalAlignment = HorizontalAlignType.Center;
                int i = 0;

                // A named account gets a running balance column. The unnamed, group-wide report
                // puts each transaction's user name in column 5 instead.
                if (!string.IsNullOrEmpty(_repClass._searchName))
                {
                    // The running balance starts from the opening balance. Example: opening 150,
                    // then debit 200 gives -50 (red), then credit 80 gives 30 (green).
                    decimal bal = amt;
                    sheet1.Range[6, 1].Value2 = App._resourceApp.GetString("Date");
                    sheet1.Range[6, 2].Value2 = App._resourceApp.GetString("_Phone");
                    sheet1.Range[6, 3].Value2 = App._resourceApp.GetString("_debit");
                    sheet1.Range[6, 4].Value2 = App._resourceApp.GetString("_credit");
                    sheet1.Range[6, 5].Value2 = App._resourceApp.GetString("Bal");
                    sheet1.Range[6, 6].Value2 = App._resourceApp.GetString("Details");

                    for (i = 0; i < lsttrans.Count; i++)
                    {
                        if (lsttrans[i].Debit != 0)
                            bal -= lsttrans[i].Debit;
                        if (lsttrans[i].Credit != 0)
                            bal += lsttrans[i].Credit;

                        if (bal >= 0)
                        {
                            sheet1.Range[7 + i, 5].Style.Font.Color = System.Drawing.Color.Green;
                            sheet1.Range[7 + i, 5].Value2 = bal;
                            sheet1.Range[7 + i, 5].ConvertToNumber();
                            sheet1.Range[7 + i, 5].NumberFormat = Format;
                        }
                        else
                        {
                            sheet1.Range[7 + i, 5].Style.Font.Color = System.Drawing.Color.Red;
                            sheet1.Range[7 + i, 5].Value2 = bal;
                            sheet1.Range[7 + i, 5].ConvertToNumber();
                            sheet1.Range[7 + i, 5].NumberFormat = Format;
                        }
                        sheet1.Range[7 + i, 5].HorizontalAlignment = HorizontalAlignType.Center;


                        sheet1.Range[7 + i, 1].Value2 = lsttrans[i].TranDate.Date;
                        sheet1.Range[7 + i, 1].HorizontalAlignment = HorizontalAlignType.Center;

                        sheet1.Range[7 + i, 1].NumberFormat = "yyyy/MM/dd";

                        // Each row shows the phone of the transaction's own user, so every
                        // transaction needs a non-null User.
                        sheet1.Range[7 + i, 2].Value2 = lsttrans[i].User.Phone;
                        sheet1.Range[7 + i, 2].HorizontalAlignment = HorizontalAlignType.Center;


                        sheet1.Range[7 + i, 3].Value2 = lsttrans[i].Debit;
                        sheet1.Range[7 + i, 3].ConvertToNumber();
                        sheet1.Range[7 + i, 3].NumberFormat = Format;
                        sheet1.Range[7 + i, 3].Style.Font.Color = System.Drawing.Color.Red;
                        sheet1.Range[7 + i, 3].HorizontalAlignment = HorizontalAlignType.Center;

                        sheet1.Range[7 + i, 4].Value2 = lsttrans[i].Credit;
                        sheet1.Range[7 + i, 4].ConvertToNumber();
                        sheet1.Range[7 + i, 4].NumberFormat = Format;
                        sheet1.Range[7 + i, 4].HorizontalAlignment = HorizontalAlignType.Center;

                        sheet1.Range[7 + i, 6].Value2 = lsttrans[i].Note;
                        sheet1.Range[7 + i, 6].HorizontalAlignment = HorizontalAlignType.Center;
                    }
                }
                else
                {

                    sheet1.Range[6, 1].Value2 = App._resourceApp.GetString("Date");
                    sheet1.Range[6, 2].Value2 = App._resourceApp.GetString("_Phone");
                    sheet1.Range[6, 3].Value2 = App._resourceApp.GetString("_debit");
                    sheet1.Range[6, 4].Value2 = App._resourceApp.GetString("_credit");
                    sheet1.Range[6, 5].Value2 = App._resourceApp.GetString("Name");
                    sheet1.Range[6, 6].Value2 = App._resourceApp.GetString("Details");

                    for (i = 0; i < lsttrans.Count; i++)
                    {


                        sheet1.Range[7 + i, 5].Text = lsttrans[i].User.Name;
                        sheet1.Range[7 + i, 5].HorizontalAlignment = HorizontalAlignType.Center;

                        sheet1.Range[7 + i, 1].Value2 = lsttrans[i].TranDate.Date;
                        sheet1.Range[7 + i, 1].HorizontalAlignment = HorizontalAlignType.Center;

                        sheet1.Range[7 + i, 1].NumberFormat = "yyyy/MM/dd";

                        sheet1.Range[7 + i, 2].Value2 = lsttrans[i].User.Phone;
                        sheet1.Range[7 + i, 2].HorizontalAlignment = HorizontalAlignType.Center;


                        sheet1.Range[7 + i, 3].Value2 = lsttrans[i].Debit;
                        sheet1.Range[7 + i, 3].ConvertToNumber();
                        sheet1.Range[7 + i, 3].NumberFormat = Format;
                        sheet1.Range[7 + i, 3].Style.Font.Color = System.Drawing.Color.Red;
                        sheet1.Range[7 + i, 3].HorizontalAlignment = HorizontalAlignType.Center;

                        sheet1.Range[7 + i, 4].Value2 = lsttrans[i].Credit;
                        sheet1.Range[7 + i, 4].ConvertToNumber();
                        sheet1.Range[7 + i, 4].NumberFormat = Format;
                        sheet1.Range[7 + i, 4].HorizontalAlignment = HorizontalAlignType.Center;

                        sheet1.Range[7 + i, 6].Value2 = lsttrans[i].Note;
                        sheet1.Range[7 + i, 6].HorizontalAlignment = HorizontalAlignType.Center;
                    }
                }

                //lasetrow sum
                sheet1.Range[7 + i, 1].Value2 = App._resourceApp.GetString("Alltr");
                // As in AccountReport, i equals the transaction count here, so the totals row
                // follows the last data row in both branches.
                sheet1.Range[7 + i, 1, 7 + i, 2].Merge();
                sheet1.Range[7 + i, 1].Style.Font.Color = System.Drawing.Color.FromArgb(0x0, 0x76, 0xCA);
                sheet1.Range[7 + i, 1].HorizontalAlignment = HorizontalAlignType.Center;

                sheet1.Range[7 + i, 3].Value2 = lsttrans.Sum(item => item.Debit);
                sheet1.Range[7 + i, 3].Style.Font.Color = System.Drawing.Color.Red;
                sheet1.Range[7 + i, 3].ConvertToNumber();
                sheet1.Range[7 + i, 3].NumberFormat = Format;
                sheet1.Range[7 + i, 3].HorizontalAlignment = HorizontalAlignType.Center;

                sheet1.Range[7 + i, 4].Value2 = lsttrans.Sum(item => item.Credit);
                sheet1.Range[7 + i, 4].Style.Font.Color = System.Drawing.Color.Green;
                sheet1.Range[7 + i, 4].ConvertToNumber();
                sheet1.Range[7 + i, 4].NumberFormat = Format;
                sheet1.Range[7 + i, 4].HorizontalAlignment = HorizontalAlignType.Center;

                sheet1.Range[7 + i, 1, 7 + i, 6].Style.Color = System.Drawing.Color.Yellow;


                // diffDC must convert to a decimal. Its sign chooses between the "diffc" and
                // "diffd" labels and between green and red text.
                if (Convert.ToDecimal(_repClass.diffDC) >= 0)
                {
                    sheet1.Range[8 + i, 1].Value2 = App._resourceApp.GetString("diffc") + String.Format(App.AmtFormat, _repClass.diffDC) + " " + _repClass.currency; ;
                    sheet1.Range[8 + i, 1].Style.Font.Color = System.Drawing.Color.Green;
                }
                else
                {
                    sheet1.Range[8 + i, 1].Value2 = App._resourceApp.GetString("diffd") + String.Format(App.AmtFormat, _repClass.diffDC) + " " + _repClass.currency; ;
                    sheet1.Range[8 + i, 1].Style.Font.Color = System.Drawing.Color.Red;
                }
                sheet1.Range[8 + i, 1, 8 + i, 6].Merge();

                sheet1.Range[8 + i, 1, 8 + i, 6].Style.Color = System.Drawing.Color.Yellow;
                sheet1.Range[8 + i, 1].HorizontalAlignment = HorizontalAlignType.Center;


                string test = string.Empty;
                // The current balance is shown as a credit when it is zero or positive and as a
                // debit when it is negative. The text keeps _currentBal's own form, sign included.
                if (Convert.ToDecimal(_repClass._currentBal) >= 0)
                {
                    test = App._resourceApp.GetString("_credit") + " : " + _repClass._currentBal + " " + _repClass.currency;
                    sheet1.Range[9 + i, 1].Style.Font.Color = System.Drawing.Color.White;
                    sheet1.Range[9 + i, 1].Value2 = App._resourceApp.GetString("Current") + " " + App._resourceApp.GetString("Bal") + " : " + test;
                }
                else
                {
                    test = App._resourceApp.GetString("_debit") + " : " + _repClass._currentBal + " " + _repClass.currency;
                    sheet1.Range[9 + i, 1].Style.Font.Color = System.Drawing.Color.White;
                    sheet1.Range[9 + i, 1].Value2 = App._resourceApp.GetString("Current") + " " + App._resourceApp.GetString("Bal") + " : " + test;
                }

                sheet1.Range[9 + i, 1, 9 + i, 6].Merge();
                sheet1.Range[9 + i, 1, 9 + i, 6].Style.Font.Underline = FontUnderlineType.Single;
                sheet1.Range[9 + i, 1].HorizontalAlignment = HorizontalAlignType.Center;

                sheet1.Range[9 + i, 1, 9 + i, 6].Style.Color = System.Drawing.Color.FromArgb(0x0, 0x76, 0xCA);



                //First Rows
                sheet1.Range[2, 1, 2, 6].Merge();
                sheet1.Range[2, 1, 2, 6].Style.Font.Color = System.Drawing.Color.FromArgb(0x0, 0x76, 0xCA);

                sheet1.Range[3, 1, 3, 6].Merge();
                sheet1.Range[3, 1, 3, 6].Style.Font.Color = System.Drawing.Color.FromArgb(0x0, 0x76, 0xCA);

                sheet1.Range[4, 1, 4, 6].Merge();
                sheet1.Range[4, 1, 4, 6].Style.Font.Color = System.Drawing.Color.FromArgb(0x0, 0x76, 0xCA);

                sheet1.Range[5, 1, 5, 6].Merge();
                sheet1.Range[5, 1, 5, 6].Style.Font.Color = System.Drawing.Color.FromArgb(0x0, 0x76, 0xCA);

                sheet1.Range[6, 1, 6, 6].Style.Color = System.Drawing.Color.FromArgb(0x0, 0x76, 0xCA);
                sheet1.Range[6, 1, 6, 6].Style.Font.Color = System.Drawing.Color.White;
                sheet1.Range[6, 1, 6, 6].HorizontalAlignment = HorizontalAlignType.Center;
                //Styling rows
                for (int j = 6; j <= lsttrans.Count + 6; j++)
                {
                    for (int k = 1; k <= 6; k++)
                    {
                        // Borders cover the header and transaction rows only. The totals,
                        // difference and balance rows are left without borders.
                        sheet1.Range[j, k].Style.Borders[BordersLineType.EdgeLeft].LineStyle = LineStyleType.Thin;
                        sheet1.Range[j, k].Style.Borders[BordersLineType.EdgeRight].LineStyle = LineStyleType.Thin;
                        sheet1.Range[j, k].Style.Borders[BordersLineType.EdgeTop].LineStyle = LineStyleType.Thin;
                        sheet1.Range[j, k].Style.Borders[BordersLineType.EdgeBottom].LineStyle = LineStyleType.Thin;
                    }
                }
                //Auto fitting columns
                for (int l = 1; l <= 6; l++)
                {
                    sheet1.AutoFitColumn(l);
                }

                // Saved to the full path passed in, in the 2013 format, and then opened through
                // the platform service.
                book.SaveToFile(strFileName, ExcelVersion.Version2013);
                DependencyService.Get<GetPath>().DisplayExcel(strFileName);
            }
            catch
            {

            }
        }
        #endregion

    }
}
