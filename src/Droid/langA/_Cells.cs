using iTextSharp.text;
using iTextSharp.text.html;
using iTextSharp.text.pdf;
using SkiaSharp;
using SmartAccount.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SmartAccount.Droid.langA
{
    /// <summary>
    /// The left-to-right (English) reports, and the pieces that Share's right-to-left reports and
    /// its vouchers use too: fonts, colours, the A4 document and the logo. Share hands the account
    /// statement, the detailed report and the total report over to this class for a left-to-right
    /// language. These build the same documents as Share's versions (same data, columns added in
    /// the same order, same file name, saved and opened through GetAppPath), with the run
    /// direction left to right, so each column sits mirrored from its place in the Arabic report.
    /// </summary>
    public static class _Cells
    {
        /// <summary>
        /// The system's TrueType font, which has Latin and Arabic glyphs (Debian's fonts-dejavu-core).
        /// </summary>
        public const string FontPath = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

        private const int Ltr = PdfWriter.RUN_DIRECTION_LTR;
        private const float Margin = 36;

        // Embedded with Identity-H, so any character of the font can be shown. Without the font
        // file Latin text still prints, in Helvetica.
        private static readonly BaseFont Base = File.Exists(FontPath)
            ? BaseFont.CreateFont(FontPath, BaseFont.IDENTITY_H, BaseFont.EMBEDDED)
            : BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, BaseFont.NOT_EMBEDDED);

        /// <summary>Background of the column header cells.</summary>
        public static readonly BaseColor myColor1 = new BaseColor(221, 235, 247);
        /// <summary>Dark background (current balance, note bar) and divider lines.</summary>
        public static readonly BaseColor myColor3 = new BaseColor(31, 78, 121);
        private static readonly BaseColor Red = new BaseColor(192, 0, 0);
        private static readonly BaseColor Blue = new BaseColor(0, 70, 170);
        // Background of the totals and difference rows of the detailed report, as in Share.
        private static readonly BaseColor Totals = WebColors.GetRgbColor("#fffcba");

        public static readonly Font font = new Font(Base, 10, Font.NORMAL, BaseColor.Black);
        public static readonly Font footer = new Font(Base, 9, Font.NORMAL, BaseColor.Black);
        public static readonly Font footerRed = new Font(Base, 9, Font.NORMAL, Red);
        public static readonly Font headFont = new Font(Base, 10, Font.BOLD, BaseColor.Black);
        public static readonly Font redFont = new Font(Base, 10, Font.NORMAL, Red);
        public static readonly Font bluFont = new Font(Base, 10, Font.NORMAL, Blue);
        public static readonly Font blackFont = new Font(Base, 10, Font.NORMAL, BaseColor.Black);
        public static readonly Font whiteFont = new Font(Base, 10, Font.BOLD, BaseColor.White);
        public static readonly Font title = new Font(Base, 16, Font.BOLD, myColor3);
        public static readonly Font dott = new Font(Base, 8, Font.NORMAL, BaseColor.Gray);

        /// <summary>
        /// An open A4 document writing into ms; ms stays open when the document closes. The bottom
        /// margin keeps the content above the line that Footer draws at y 50. The page event Footer
        /// is not set here: every caller sets writer.PageEvent = new Footer() before adding its
        /// content, and PdfWriter keeps both events of two such settings, which would draw the
        /// footer twice on each page.
        /// </summary>
        public static (Document, PdfWriter) _Doc(MemoryStream ms)
        {
            var document = new Document(PageSize.A4, Margin, Margin, Margin, 72);
            var writer = PdfWriter.GetInstance(document, ms);
            writer.CloseStream = false;
            document.Open();
            return (document, writer);
        }

        /// <summary>
        /// The logo the user picked in the settings (saved as ISALocHelper.GetPath("logo.jpg"),
        /// i.e. &lt;root&gt;/SmartAcc/Photos/logo.jpg), or a blank white image when there is none or
        /// the file is not an image.
        /// </summary>
        public static Stream GetLogo()
        {
            string path = Xamarin.Forms.DependencyService.Get<ISALocHelper>()?.GetPath("logo.jpg");
            if (File.Exists(path))
            {
                byte[] logo = File.ReadAllBytes(path);
                if (SKBitmap.DecodeBounds(logo).Width > 0)
                {
                    return new MemoryStream(logo);
                }
            }
            using (var blank = new SKBitmap(1, 1))
            {
                blank.Erase(SKColors.White);
                return new MemoryStream(Png(blank));
            }
        }

        public static byte[] ReadFully(Stream input)
        {
            using (var ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Scales the image, keeping its proportions, to fit a box of width x height pixels and
        /// returns it as PNG (one pixel is one point in the PDF).
        /// </summary>
        public static byte[] ResizeImageAndroid(byte[] imageData, float width, float height)
        {
            using (var original = SKBitmap.Decode(imageData) ?? throw new ArgumentException("The data is not an image.", nameof(imageData)))
            {
                float scale = Math.Min(width / original.Width, height / original.Height);
                var size = new SKImageInfo(Math.Max(1, (int)Math.Round(original.Width * scale)), Math.Max(1, (int)Math.Round(original.Height * scale)));
                using (var resized = original.Resize(size, new SKSamplingOptions(SKCubicResampler.Mitchell)))
                {
                    return Png(resized);
                }
            }
        }

        /// <summary>
        /// The account statement. trans: [0] User, [1] List&lt;Transaction&gt;, [2] Account, [3]
        /// currency text, [4] Company_INFO.
        /// </summary>
        public static void GetFontPath(List<object> trans, string filename)
        {
            var user = (User)trans[0];
            var list = (List<Transaction>)trans[1];
            var account = (Account)trans[2];
            string currency = (string)trans[3];
            var comp = (Company_INFO)trans[4];
            Write(filename, () =>
            {
                // Share's widths but for details and date, so that a date fits on one line.
                var table = NewTable(80, 30f, 22f, 22f, 51f, 30f);
                table.AddCell(Lines(2, Company(comp)));
                table.AddCell(Lines(2, new Paragraph(S("accName") + " :- " + user.Name, footer), new Paragraph(S("OpenDate") + account.AccOpenDate, footer),
                    new Paragraph(S("Number") + " :- " + user.Phone, footer), new Paragraph(S("Address") + " :- " + user.Address, footer)));
                table.AddCell(Spacer(5));
                Titles(table, S("Bal"), S("_credit"), S("_debit"), S("Details"), S("Date"));
                BalanceRows(table, list, 0);
                TotalRow(table, list, null, redFont);
                bool credit = account.AccBalance >= 0;
                table.AddCell(Wide(5, S(credit ? "curbalc" : "curbald") + Amt(account.AccBalance) + " " + currency, credit ? footer : footerRed));
                table.AddCell(ReportFooter(5));
                return table;
            });
        }

        /// <summary>
        /// The detailed report. trans: [0] List&lt;Transaction&gt;, [1] RepClass, [2]
        /// Company_INFO. With a searched account it shows the running balance from the opening
        /// balance; without one (a group) a Name column instead.
        /// </summary>
        public static void DetailReport(List<object> trans)
        {
            Write(null, () =>
            {
                var list = (List<Transaction>)trans[0];
                var rep = (RepClass)trans[1];
                var comp = (Company_INFO)trans[2];
                bool group = string.IsNullOrEmpty(rep._searchName);
                string heading = group ? S("Detailed") + "# " + rep.CurrGroup + "(" + rep.TrType + ")- " + rep.currency
                    : S("statacc") + " # " + rep._searchName + (IsFund(rep._searchName) ? "" : " # " + rep.CurrGroup) + " (" + rep.TrType + ") - " + rep.currency;
                // _initbal is a display text such as "Opening balance = 150.00".
                decimal opening = Convert.ToDecimal(rep._initbal.Substring(rep._initbal.IndexOf("=") + 2));

                var table = group ? NewTable(90, 59f, 22f, 22f, 35f, 22f) : NewTable(90, 30f, 22f, 22f, 58f, 22f);
                table.AddCell(Lines(2, Company(comp)));
                table.AddCell(Lines(2, new Paragraph(S("frDate") + rep._fromDate.ToString("yyyy-MM-dd"), blackFont), new Paragraph(S("toDate") + rep._toDate.ToString("yyyy-MM-dd"), blackFont),
                    new Paragraph(rep._initbal + " " + rep.currency, opening >= 0 ? footer : footerRed)));
                table.AddCell(Spacer(5));
                table.AddCell(Wide(5, heading, footer));
                if (group)
                {
                    Titles(table, S("Details"), S("_credit"), S("_debit"), S("Name"), S("Date"));
                    foreach (var t in list)
                    {
                        table.AddCell(Cell(t.Note, font));
                        table.AddCell(Cell(Amt(t.Credit), font, Element.ALIGN_CENTER));
                        table.AddCell(Cell(Amt(t.Debit), redFont, Element.ALIGN_CENTER));
                        table.AddCell(Cell(t.User.Name, font));
                        table.AddCell(Cell(t.TranDate.ToString(App.RepTFormat), font));
                    }
                }
                else
                {
                    Titles(table, S("Bal"), S("_credit"), S("_debit"), S("Details"), S("Date"));
                    BalanceRows(table, list, opening);
                }
                TotalRow(table, list, Totals, footerRed);
                bool credit = Convert.ToDecimal(rep.diffDC) >= 0;
                var diff = Wide(5, S(credit ? "diffc" : "diffd") + rep.diffDC + " " + rep.currency, credit ? footer : footerRed);
                diff.BackgroundColor = Totals;
                table.AddCell(diff);
                table.AddCell(Bar(5, S("Current") + " " + S("Bal") + " : " + Balance(rep)));
                table.AddCell(ReportFooter(5));
                return table;
            });
        }

        /// <summary>
        /// The total report: one row per account (or per currency when RepClass.currency is
        /// empty) with its last payment date and balance. trans: [0] List&lt;AccountDetails&gt;,
        /// [1] RepClass, [2] Company_INFO.
        /// </summary>
        public static void TotalRep(List<object> trans)
        {
            var accounts = (List<AccountDetails>)trans[0];
            var rep = (RepClass)trans[1];
            var comp = (Company_INFO)trans[2];
            bool perCurrency = string.IsNullOrEmpty(rep?.currency);
            string heading = perCurrency ? S("FStanding") + " # " + rep._searchName + " # " + rep.CurrGroup
                : S("Allbal") + " # " + (string.IsNullOrEmpty(rep._searchName) ? rep.CurrGroup : rep._searchName + (IsFund(rep._searchName) ? "" : " # " + rep.CurrGroup)) + " # " + rep.currency;
            Write(null, () =>
            {
                var table = NewTable(80, 30f, 50f, 70f);
                table.AddCell(Lines(2, new[] { new Paragraph(S("Date") + " : " + DateTime.Now.ToString("yyyy-MM-dd"), footer) }.Concat(Company(comp)).ToArray()));
                table.AddCell(Spacer(3));
                table.AddCell(Wide(3, heading, footer));
                string currencyLabel = S("lblcur");
                Titles(table, S("Payment"), S("Bal"), perCurrency ? currencyLabel.Substring(0, currencyLabel.IndexOf(":")) : S("Name"));
                foreach (var a in accounts)
                {
                    table.AddCell(Cell(a.LastDate, font));
                    table.AddCell(Cell(Amt(a.AccBalance), a.AccBalance >= 0 ? font : redFont, Element.ALIGN_CENTER));
                    var name = Cell(a.User.Name, font);
                    name.Padding = 5;
                    table.AddCell(name);
                }
                if (!perCurrency)
                {
                    table.AddCell(Bar(3, Balance(rep)));
                }
                table.AddCell(ReportFooter(3));
                return table;
            });
        }

        /// <summary>
        /// Adds the report table that build makes to a new document with the page footer, and
        /// saves the PDF through GetAppPath as Share does; an error is shown in an alert.
        /// </summary>
        private static void Write(string filename, Func<PdfPTable> build)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                try
                {
                    var (document, writer) = _Doc(ms);
                    var table = build();
                    writer.PageEvent = new Footer();
                    document.Add(table);
                    document.Close();
                    writer.Close();
                    new GetAppPath().GetPath(ms, filename);
                }
                catch (Exception ex)
                {
                    Xamarin.Forms.Application.Current.MainPage.DisplayAlert(S("error"), ex.Message, S("ok"));
                }
            }
        }

        /// <summary>
        /// A report table with these relative column widths, whose first three rows repeat on each
        /// page, holding its first cell: the logo, at most 92 x 92 and no wider than its column.
        /// </summary>
        private static PdfPTable NewTable(float widthPercentage, params float[] widths)
        {
            var table = new PdfPTable(widths) { HeaderRows = 3, RunDirection = Ltr, WidthPercentage = widthPercentage };
            table.DefaultCell.NoWrap = false;
            // The column's width within the margins of _Doc, less the cell's padding of 2 a side.
            float column = (PageSize.A4.Width - 2 * Margin) * widthPercentage / 100 * widths[0] / widths.Sum() - 4;
            using (var logo = GetLogo())
            {
                table.AddCell(new PdfPCell(iTextSharp.text.Image.GetInstance(ResizeImageAndroid(ReadFully(logo), Math.Min(92, column), 92))) { Border = Rectangle.NO_BORDER });
            }
            return table;
        }

        /// <summary>The column header row.</summary>
        private static void Titles(PdfPTable table, params string[] texts)
        {
            foreach (string text in texts)
            {
                var cell = Cell(text, headFont, Element.ALIGN_CENTER);
                cell.BackgroundColor = myColor1;
                cell.FixedHeight = 30;
                table.AddCell(cell);
            }
        }

        /// <summary>One row per transaction: running balance, credit, debit, details, date.</summary>
        private static void BalanceRows(PdfPTable table, List<Transaction> list, decimal balance)
        {
            foreach (var t in list)
            {
                balance += t.Credit - t.Debit;
                table.AddCell(Cell(Amt(balance), balance >= 0 ? font : redFont, Element.ALIGN_CENTER));
                table.AddCell(Cell(Amt(t.Credit), font, Element.ALIGN_CENTER));
                table.AddCell(Cell(Amt(t.Debit), redFont, Element.ALIGN_CENTER));
                table.AddCell(Cell(t.Note, font));
                table.AddCell(Cell(t.TranDate.ToString(App.RepTFormat), font));
            }
        }

        /// <summary>A blank cell, the credit and debit sums under their columns, and "Alltr".</summary>
        private static void TotalRow(PdfPTable table, List<Transaction> list, BaseColor background, Font debitFont)
        {
            var cells = new[]
            {
                Cell("", font),
                Cell(Amt(list.Sum(t => t.Credit)), bluFont, Element.ALIGN_CENTER),
                Cell(Amt(list.Sum(t => t.Debit)), debitFont, Element.ALIGN_CENTER),
                Cell(S("Alltr"), footer, Element.ALIGN_LEFT, 2),
            };
            foreach (var cell in cells)
            {
                cell.Padding = 5;
                cell.BackgroundColor = background;
                table.AddCell(cell);
            }
        }

        /// <summary>The current balance of RepClass, labelled credit (zero or above) or debit.</summary>
        private static string Balance(RepClass rep)
        {
            return S(Convert.ToDecimal(rep._currentBal) >= 0 ? "_credit" : "_debit") + " : " + rep._currentBal + " " + rep.currency;
        }

        private static bool IsFund(string name)
        {
            return name == S("Treasury") || name == S("eqCapital");
        }

        private static string S(string key)
        {
            return MainActivity._resourceContainer.GetString(key);
        }

        private static string Amt(decimal amount)
        {
            return string.Format(App.AmtFormat, amount);
        }

        private static PdfPCell Cell(string text, Font cellFont, int align = Element.ALIGN_LEFT, int colspan = 1)
        {
            return new PdfPCell(new Phrase(text, cellFont)) { RunDirection = Ltr, NoWrap = false, HorizontalAlignment = align, Colspan = colspan };
        }

        /// <summary>A centred line across the table (title, balance, difference).</summary>
        private static PdfPCell Wide(int colspan, string text, Font cellFont)
        {
            var cell = Cell(text, cellFont, Element.ALIGN_CENTER, colspan);
            cell.Padding = 5;
            return cell;
        }

        /// <summary>White text on the dark colour across the table.</summary>
        private static PdfPCell Bar(int colspan, string text)
        {
            var cell = Lines(colspan, new Paragraph(text, whiteFont));
            cell.Border = Rectangle.BOX;
            cell.BackgroundColor = myColor3;
            cell.Padding = 5;
            return cell;
        }

        private static PdfPCell ReportFooter(int colspan)
        {
            var cell = Cell(SmartAccount.Setting.Settings.ReportFooter, blackFont, Element.ALIGN_CENTER, colspan);
            cell.Border = Rectangle.NO_BORDER;
            cell.Padding = 10;
            return cell;
        }

        private static PdfPCell Spacer(int colspan)
        {
            return new PdfPCell(new Phrase("")) { Colspan = colspan, Border = Rectangle.NO_BORDER };
        }

        /// <summary>A borderless cell with one paragraph a line.</summary>
        private static PdfPCell Lines(int colspan, params Paragraph[] lines)
        {
            var cell = new PdfPCell { Colspan = colspan, RunDirection = Ltr, NoWrap = false, Border = Rectangle.NO_BORDER };
            foreach (var line in lines)
            {
                cell.AddElement(line);
            }
            return cell;
        }

        private static Paragraph[] Company(Company_INFO comp)
        {
            return new[] { new Paragraph(comp?.Name, footer), new Paragraph(comp?.Address, footer), new Paragraph(comp?.Phone, footer) };
        }

        private static byte[] Png(SKBitmap bitmap)
        {
            using (var data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
            {
                return data.ToArray();
            }
        }
    }
}
