/*
 * Builds PDF account reports and vouchers with iTextSharp and hands files, text and photos to
 * other Android apps through intents. GetFontPath, DetailReport and TotalRep first check the saved
 * language and the device flow direction. When no language is saved and the device flows left to
 * right, or the language is en-US, they pass the work to langA._Cells. Otherwise they cast the
 * positional items of their list, lay out a table whose run direction comes from _Direction, close
 * the document into a MemoryStream and pass it to GetAppPath.GetPath. Voucher builds a two-table
 * voucher the same way and, when sharing, routes the saved file through DoShare; Show chooses
 * between viewing a photo, ShareMessage for text, and DoShare for files. The cell and source
 * fields are reused by all four PDF builders and _comp by the three reports, each reassigning them
 * before reading.
 */
using Android.Content;
using AndroidX.Core.Content;
using iTextSharp.text;
using iTextSharp.text.html;
using iTextSharp.text.pdf;
using SmartAccount.Droid;
using SmartAccount.Setting;
using SmartAccount.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Uri = Android.Net.Uri;
using File = Java.IO.File;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(SmartAccount.Droid.Share))]
namespace SmartAccount.Droid
{
    /// <summary>
    /// Registered with the Xamarin.Forms Dependency attribute so shared code can reach it through
    /// IShare and IFontPath. The fields below are instance state that each builder overwrites
    /// before use, so values left by an earlier report are not read again.
    /// </summary>
    public class Share : IShare, SmartAccount.Call.IFontPath
    {
        /// <summary>
        /// Application context captured once in the constructor; DoShare and ShareMessage start
        /// their chooser activities from it, which is why those intents end with the NewTask flag.
        /// </summary>
        private readonly Context _context;
        /// <summary>
        /// Holds the logo stream only for the length of each using block in the PDF builders; once
        /// the block ends it refers to a disposed stream and is not read again.
        /// </summary>
        private Stream source;
        /// <summary>
        /// Sends a file to the single package named in the code, or opens that package's store
        /// listing when it cannot be launched. DoShare calls it when the title is SmartApp; the
        /// title parameter is not used in the body.
        /// </summary>
        public void OpenOtherApplication(Android.Net.Uri uri, string contentType, string message, string title)
        {
            // Every exception from the package lookup or from StartActivity is caught and dropped,
            // so a failure here shows the user nothing and DoShare returns normally.
            try
            {
                // GetLaunchIntentForPackage returns null when the package is not installed or has
                // no launcher entry; only the null test is used here, and the returned intent
                // itself is never started.
                var emailIntent = global::Android.App.Application.Context.PackageManager.GetLaunchIntentForPackage("com.google.android.apps.docs");
                if (emailIntent == null)
                {
                    var intent = new Intent(Intent.ActionView);
                    // Starting an activity from the application context rather than from an
                    // Activity needs NewTask, otherwise Android throws.
                    intent.AddFlags(ActivityFlags.NewTask);
                    // A market: URI asks whichever store app handles it to show the details page
                    // for the given package id.
                    intent.SetData(Uri.Parse("market://details?id=" + "com.google.android.apps.docs"));
                    global::Android.App.Application.Context.StartActivity(intent);
                }
                else
                {
                    var shareIntent = new Intent();
                    shareIntent.SetAction(Intent.ActionSend);
                    shareIntent.SetType(contentType);
                    // The file travels as ExtraStream and, further down, as the intent data;
                    // ExtraText is set empty and the subject falls back to an empty string when
                    // message is null.
                    shareIntent.PutExtra(Intent.ExtraStream, uri);
                    shareIntent.PutExtra(Intent.ExtraText, string.Empty);
                    shareIntent.PutExtra(Intent.ExtraSubject, message ?? string.Empty);
                    shareIntent.SetFlags(ActivityFlags.NewTask);
                    shareIntent.SetData(uri);
                    // SetPackage limits resolution to that one package, so the system shows no
                    // chooser.
                    shareIntent.SetPackage("com.google.android.apps.docs");
                    global::Android.App.Application.Context.StartActivity(shareIntent);
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Run direction for the report tables and cells, recomputed on every read so a language
        /// change applies to the next report. With no saved language it follows the device flow
        /// direction; otherwise only ar gives right-to-left. Example: en-US gives LTR, ar gives
        /// RTL, and an empty setting on a right-to-left device gives RTL.
        /// </summary>
        private static int _Direction
        {
            get
            {
                if (string.IsNullOrEmpty(SmartAccount.Setting.Settings.language))
                {
                    if (Xamarin.Forms.Device.FlowDirection != Xamarin.Forms.FlowDirection.RightToLeft)
                        return PdfWriter.RUN_DIRECTION_LTR;
                    return PdfWriter.RUN_DIRECTION_RTL;
                }
                // Any saved language other than ar, including en-US, falls through to
                // left-to-right here.
                if (SmartAccount.Setting.Settings.language != "ar")
                    return PdfWriter.RUN_DIRECTION_LTR;
                return PdfWriter.RUN_DIRECTION_RTL;
            }
        }
        /// <summary>
        /// Only captures the application context for the later StartActivity calls.
        /// </summary>
        public Share()
        {
            _context = global::Android.App.Application.Context;
        }
        /// <summary>
        /// Company details for the report header, set from the incoming list by GetFontPath,
        /// DetailReport and TotalRep. The header reads it with ?. so a null company does not throw
        /// at the property access.
        /// </summary>
        private SmartAccount.Models.Company_INFO _comp = null;
        /// <summary>
        /// Scratch cell shared by every builder; each use first replaces it with a new PdfPCell,
        /// then configures it and adds it to a table.
        /// </summary>
        PdfPCell cell = null;
        /// <summary>
        /// Builds the account statement PDF. It adds a header with the logo, company and account
        /// holder, then one row per transaction with a running balance, then totals, the account's
        /// stored balance and the report footer. filename is passed unchanged to
        /// GetAppPath.GetPath.
        /// </summary>
        public void GetFontPath(List<Object> trans, string filename = null)
        {
            // Left-to-right English reports are built by langA._Cells instead: either no language
            // is saved and the device flows left to right, or the saved language is en-US.
            // Everything below runs for the other cases, such as ar, or an empty setting on a
            // right-to-left device.
            if (string.IsNullOrEmpty(SmartAccount.Setting.Settings.language))//first time install app
            {
                if (Xamarin.Forms.Device.FlowDirection == Xamarin.Forms.FlowDirection.LeftToRight)
                {
                    SmartAccount.Droid.langA._Cells.GetFontPath(trans, filename);
                    return;
                }
            }
            else if (SmartAccount.Setting.Settings.language == "en-US")
            {
                SmartAccount.Droid.langA._Cells.GetFontPath(trans, filename);
                return;
            }
            User _user = null;
            List<SmartAccount.Models.Transaction> _trans = null;
            SmartAccount.Models.Account _account = null;
            // trans is positional: 0 User, 1 List of Transaction, 2 Account, 3 currency string, 4
            // Company_INFO. These casts run before the try, so a list in the wrong order throws
            // InvalidCastException to the caller instead of reaching the alert, and a list that is
            // too short throws ArgumentOutOfRangeException the same way.
            _comp = (SmartAccount.Models.Company_INFO)trans[4];
            _user = (SmartAccount.Models.User)trans[0];
            _trans = (List<SmartAccount.Models.Transaction>)trans[1];
            _account = (SmartAccount.Models.Account)trans[2];
            string currency = (string)trans[3];

            // The whole PDF is written into this in-memory stream and reaches GetAppPath.GetPath
            // only after both Close calls below.
            using (MemoryStream ms = new MemoryStream())
            {
                try
                {
                    // _Doc returns the document and writer tied to ms; the code here calls Add and
                    // Close on them but never Open.
                    var (document, writer) = langA._Cells._Doc(ms);
                    // Five columns: balance, credit, debit, details and date, added in that order
                    // in the title row and in each data row.
                    PdfPTable table1 = new PdfPTable(5);

                    table1.DefaultCell.NoWrap = false;
                    // The first three rows repeat at the top of each new page when the table
                    // breaks: the logo/company/account row, the empty spacer row and the
                    // column-title row. Adding a row above the column titles changes which rows
                    // repeat.
                    table1.HeaderRows = 3;
                    table1.RunDirection = Share._Direction;
                    // The table takes 80 percent of the usable page width, and SetWidths below
                    // divides that width in relative shares; for example the 30 in the five-value
                    // array is 30 of 155, about 19 percent of the table.
                    table1.WidthPercentage = 80;

                    iTextSharp.text.Image img;
                    // The logo is read fully, passed to ResizeImageAndroid with 92 and 92, and
                    // loaded into an iText image while both streams are still open; both streams
                    // are disposed before the image is placed in a cell.
                    using (source = langA._Cells.GetLogo())
                    {
                        using (var readAllBits = new MemoryStream(langA._Cells.ResizeImageAndroid(langA._Cells.ReadFully(source), 92, 92)))
                        {
                            img = iTextSharp.text.Image.GetInstance(readAllBits);
                            img.SetAbsolutePosition(0, document.PageSize.Height - 100);
                        }
                    }

                    // First header row: logo in one column, company lines in two and account
                    // holder lines in two, which adds up to exactly five columns, so the row
                    // closes and the spacer starts a new one.
                    cell = new PdfPCell(img) { Colspan = 1 };
                    cell.Border = Rectangle.NO_BORDER;
                    table1.AddCell(cell);

                    cell = new PdfPCell();
                    cell.PaddingRight = 10;
                    cell.Colspan = 2;
                    cell.RunDirection = _Direction;
                    cell.NoWrap = false;
                    cell.Border = Rectangle.NO_BORDER;
                    // Name, address and phone use _comp?. so a missing company does not throw
                    // while reading them.
                    Paragraph p2 = new Paragraph(_comp?.Name, langA._Cells.footer);
                    p2.Alignment = Element.ALIGN_LEFT;
                    cell.AddElement(p2);
                    Paragraph p7 = new Paragraph(_comp?.Address, langA._Cells.footer);
                    p7.Alignment = Element.ALIGN_LEFT;
                    cell.AddElement(p7);
                    Paragraph p8 = new Paragraph(_comp?.Phone, langA._Cells.footer);
                    p8.Alignment = Element.ALIGN_LEFT;
                    cell.AddElement(p8);
                    table1.AddCell(cell);

                    // Account holder cell: the labels come from MainActivity._resourceContainer
                    // and the values from _user and _account. A null _user throws at _user.Name
                    // and ends in the error alert.
                    cell = new PdfPCell();
                    cell.Colspan = 2;
                    cell.RunDirection = _Direction;
                    cell.NoWrap = false;
                    cell.Border = Rectangle.NO_BORDER;
                    Paragraph p3 = new Paragraph(MainActivity._resourceContainer.GetString("accName") + " :- " + _user.Name, langA._Cells.footer);
                    p3.Alignment = Element.ALIGN_LEFT;
                    cell.AddElement(p3);
                    Paragraph p4 = new Paragraph(MainActivity._resourceContainer.GetString("OpenDate") + _account.AccOpenDate, langA._Cells.footer);
                    p4.Alignment = Element.ALIGN_LEFT;
                    cell.AddElement(p4);
                    Paragraph p5 = new Paragraph(MainActivity._resourceContainer.GetString("Number") + " :- " + _user.Phone, langA._Cells.footer);
                    p5.Alignment = Element.ALIGN_LEFT;
                    cell.AddElement(p5);
                    Paragraph p6 = new Paragraph(MainActivity._resourceContainer.GetString("Address") + " :- " + _user.Address, langA._Cells.footer);
                    p6.Alignment = Element.ALIGN_LEFT;
                    cell.AddElement(p6);
                    table1.AddCell(cell);
                    //Enter empty cell row
                    cell = new PdfPCell(new Phrase(""));
                    cell.Colspan = 5;
                    cell.Border = Rectangle.NO_BORDER;
                    table1.AddCell(cell);

                    // Widths from the left edge (RTL): date, details, debit, credit, balance.
                    table1.SetWidths(new float[] { 22f, 59f, 22f, 22f, 30f });

                    //Add column header data on column header
                    cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("Bal"), langA._Cells.headFont));
                    // Titles are added balance first and date last; with a right-to-left run
                    // direction the first cell lands at the right edge. Every title cell gets a
                    // fixed height of 30 and the myColor1 fill.
                    cell.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                    cell.RunDirection = _Direction;
                    cell.NoWrap = false;
                    cell.BackgroundColor = langA._Cells.myColor1;
                    cell.FixedHeight = 30;
                    table1.AddCell(cell);

                    cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("_credit"), langA._Cells.headFont));
                    cell.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                    cell.RunDirection = _Direction;
                    cell.NoWrap = false;
                    cell.BackgroundColor = langA._Cells.myColor1;
                    cell.FixedHeight = 30;
                    table1.AddCell(cell);

                    cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("_debit"), langA._Cells.headFont));
                    cell.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                    cell.RunDirection = _Direction;
                    cell.NoWrap = false;
                    cell.BackgroundColor = langA._Cells.myColor1;
                    cell.FixedHeight = 30;
                    table1.AddCell(cell);

                    cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("Details"), langA._Cells.headFont));
                    cell.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                    cell.RunDirection = _Direction;
                    cell.NoWrap = false;
                    cell.BackgroundColor = langA._Cells.myColor1;
                    cell.FixedHeight = 30;
                    table1.AddCell(cell);

                    cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("Date"), langA._Cells.headFont));
                    cell.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                    cell.RunDirection = _Direction;
                    cell.NoWrap = false;
                    cell.BackgroundColor = langA._Cells.myColor1;
                    cell.FixedHeight = 30;
                    table1.AddCell(cell);

                    cell = new PdfPCell();
                    cell.Colspan = 6;
                    // The running balance starts at zero, and each row subtracts Debit and adds
                    // Credit before it prints. Example: a debit of 100 gives -100, then a credit
                    // of 40 gives -60, both in redFont; a later credit of 100 brings it to 40 in
                    // the normal font. Zero amounts skip the arithmetic but still print.
                    decimal balAcc = 0;
                    //Add data Rows for each column
                    for (int i = 0; i < _trans.Count; i++)
                    {
                        //total balance
                        if (_trans[i].Debit != 0)
                            balAcc = balAcc - _trans[i].Debit;
                        if (_trans[i].Credit != 0)
                            balAcc = balAcc + _trans[i].Credit;
                        // Only the balance cell changes font with its sign; zero counts as
                        // non-negative.
                        if (balAcc >= 0)
                        {
                            PdfPCell cell1 = new PdfPCell(new Phrase(string.Format(App.AmtFormat, balAcc), langA._Cells.font));
                            cell1.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                            table1.AddCell(cell1);
                        }
                        else
                        {
                            PdfPCell cell1 = new PdfPCell(new Phrase(string.Format(App.AmtFormat, balAcc), langA._Cells.redFont));
                            cell1.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                            table1.AddCell(cell1);
                        }
                        // No font is passed for the credit cell, so it uses the default Phrase
                        // font, while the debit amount is printed in redFont in every row.
                        PdfPCell cell2 = new PdfPCell(new Phrase(string.Format(App.AmtFormat, _trans[i].Credit)));
                        cell2.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                        table1.AddCell(cell2);

                        PdfPCell cell3 = new PdfPCell(new Phrase(string.Format(App.AmtFormat, _trans[i].Debit), langA._Cells.redFont));
                        cell3.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                        table1.AddCell(cell3);

                        // Note and date cells carry _Direction so right-to-left text inside them
                        // is laid out in that direction; the amount cells do not.
                        PdfPCell cell4 = new PdfPCell(new Phrase(_trans[i].Note, langA._Cells.font));
                        cell4.RunDirection = _Direction;
                        cell4.NoWrap = false;
                        cell4.HorizontalAlignment = (int)Element.ALIGN_LEFT;
                        table1.AddCell(cell4);

                        // TranDate is formatted with App.RepTFormat.
                        PdfPCell cell5 = new PdfPCell(new Phrase(_trans[i].TranDate.ToString(App.RepTFormat), langA._Cells.font));
                        cell5.RunDirection = _Direction;
                        cell5.NoWrap = false;
                        cell5.HorizontalAlignment = (int)Element.ALIGN_LEFT;
                        table1.AddCell(cell5);
                    }

                    // Totals row: an empty cell in the balance column, the credit sum, the debit
                    // sum, then the Alltr label spanning the last two columns, so 1+1+1+2 makes
                    // five cells.
                    table1.AddCell("");
                    cell = new PdfPCell();
                    cell.Padding = 5;
                    // The sums cover every item in _trans; an empty list gives zero for both and
                    // no data rows above.
                    Paragraph p = new Paragraph(string.Format(App.AmtFormat, _trans.Sum(item => item.Credit)), langA._Cells.bluFont);
                    p.Alignment = Element.ALIGN_CENTER;
                    cell.AddElement(p);
                    table1.AddCell(cell);

                    cell = new PdfPCell();
                    cell.Padding = 5;
                    Paragraph p2a = new Paragraph(string.Format(App.AmtFormat, _trans.Sum(item => item.Debit)), langA._Cells.redFont);
                    p2a.Alignment = Element.ALIGN_CENTER;
                    cell.AddElement(p2a);
                    table1.AddCell(cell);
                    cell = new PdfPCell();
                    cell.Padding = 5;
                    cell.RunDirection = Share._Direction;
                    cell.NoWrap = false;
                    Paragraph p3a = new Paragraph(MainActivity._resourceContainer.GetString("Alltr"), langA._Cells.footer);
                    p3a.Alignment = Element.ALIGN_LEFT;
                    cell.AddElement(p3a);
                    cell.Colspan = 2;
                    table1.AddCell(cell);

                    // The closing line uses _account.AccBalance, not the running balAcc built from
                    // the rows. A negative value switches to the curbald label and footerRed; zero
                    // and above use curbalc and footer.
                    if (_account.AccBalance >= 0)
                    {
                        cell = new PdfPCell(new Paragraph(MainActivity._resourceContainer.GetString("curbalc") + string.Format(App.AmtFormat, _account.AccBalance) + " " + currency, langA._Cells.footer));
                        cell.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                        cell.RunDirection = Share._Direction;
                        cell.NoWrap = false;
                        cell.Colspan = 5;
                        cell.Padding = 5;
                        table1.AddCell(cell);
                    }
                    else
                    {
                        cell = new PdfPCell(new Paragraph(MainActivity._resourceContainer.GetString("curbald") + string.Format(App.AmtFormat, _account.AccBalance) + " " + currency, langA._Cells.footerRed));
                        cell.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                        cell.RunDirection = Share._Direction;
                        cell.NoWrap = false;
                        cell.Colspan = 5;
                        cell.Padding = 5;
                        table1.AddCell(cell);
                    }

                    // Settings.ReportFooter is printed without a border across all five columns as
                    // the last row.
                    cell = new PdfPCell(new Paragraph(SmartAccount.Setting.Settings.ReportFooter, langA._Cells.blackFont));
                    cell.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                    cell.RunDirection = _Direction;
                    cell.NoWrap = false;
                    cell.Colspan = 5;
                    cell.Border = Rectangle.NO_BORDER;
                    cell.Padding = 10;
                    table1.AddCell(cell);

                    // Footer is attached before Add, so the page-end events raised while the table
                    // flows across pages reach it, as does the one raised when the document is
                    // closed.
                    writer.PageEvent = new Footer();
                    document.Add(table1);
                    // Closing the document finishes the last page and writes the PDF into ms;
                    // GetPath is called only after both Close calls so it gets the finished
                    // document.
                    document.Close();
                    writer.Close();


                    // GetAppPath.GetPath receives the finished stream and the caller's file name;
                    // its return value is not used here.
                    GetAppPath File = new GetAppPath();
                    File.GetPath(ms, filename);

                }
                catch (Exception ex)
                {
                    // Layout or save failures inside the try end here as an alert with the
                    // exception message; the DisplayAlert task is not awaited, so the method
                    // returns at once.
                    Xamarin.Forms.Application.Current.MainPage.DisplayAlert(MainActivity._resourceContainer.GetString("error"), ex.Message, MainActivity._resourceContainer.GetString("ok"));
                }
            }
        }
        /// <summary>
        /// Builds the detailed statement PDF for a period. Its header holds the logo, company,
        /// period dates and opening balance, followed by a title line from RepClass. It then adds
        /// either per-account rows with a running balance or group rows with each account holder's
        /// name, and ends with totals, the difference line, the current balance and the footer.
        /// </summary>
        public void DetailReport(List<object> trans)
        {
            try
            {

                // Same delegation rule as GetFontPath: no saved language with a left-to-right
                // device, or en-US, goes to langA._Cells.DetailReport.
                if (string.IsNullOrEmpty(SmartAccount.Setting.Settings.language))//first time install app
                {
                    if (Xamarin.Forms.Device.FlowDirection == Xamarin.Forms.FlowDirection.LeftToRight)
                    {
                        langA._Cells.DetailReport(trans);
                        return;
                    }
                }
                else if (SmartAccount.Setting.Settings.language == "en-US")
                {
                    langA._Cells.DetailReport(trans);
                    return;
                }
                List<SmartAccount.Models.Transaction> _trans = null;
                RepClass _class = null;
                // trans is positional: 0 List of Transaction, 1 RepClass, 2 Company_INFO. Unlike
                // the other two reports, these casts sit inside the outer try, so a bad list ends
                // in the alert.
                _trans = (List<SmartAccount.Models.Transaction>)trans[0];
                _class = (SmartAccount.Models.RepClass)trans[1];
                _comp = (SmartAccount.Models.Company_INFO)trans[2];
                string regacc = string.Empty;
                decimal balAcc = 0;

                // Title line: no search name means a group report labelled with CurrGroup and
                // TrType. A search name equal to the localized Treasury or eqCapital text leaves
                // out CurrGroup, and any other name includes both. Example: empty search name,
                // CurrGroup G, TrType T and currency C give the Detailed text followed by '# G(T)-
                // C'.
                if (string.IsNullOrEmpty(_class._searchName))
                {
                    regacc = MainActivity._resourceContainer.GetString("Detailed") + "# " + _class.CurrGroup + "(" + _class.TrType + ")- " + _class.currency;
                }
                else if (_class._searchName == MainActivity._resourceContainer.GetString("Treasury") || _class._searchName == MainActivity._resourceContainer.GetString("eqCapital"))
                {
                    // The comparison is against resource strings, so _searchName has to hold the
                    // localized text for these two cases to match.
                    regacc = MainActivity._resourceContainer.GetString("statacc") + " # " + _class._searchName + " (" + _class.TrType + ") - " + _class.currency;
                }
                else
                {
                    regacc = MainActivity._resourceContainer.GetString("statacc") + " # " + _class._searchName + " # " + _class.CurrGroup + " (" + _class.TrType + ") - " + _class.currency;
                }
                // The opening balance is parsed from the text that starts two characters after the
                // first '='. Example: _initbal 'Opening = 250' has '=' at index 8, so
                // Substring(10) gives '250' and balAcc starts at 250. Without '=' IndexOf returns
                // -1 and parsing starts at index 1. Text that does not parse makes
                // Convert.ToDecimal throw, which the outer catch turns into the alert.
                balAcc = Convert.ToDecimal(_class._initbal.Substring(_class._initbal.IndexOf("=") + 2));


                // Failures inside this inner try are reported by the inner catch, so the outer
                // catch only sees errors from the setup above.
                using (MemoryStream ms = new MemoryStream())
                {
                    try
                    {
                        var (document, writer) = langA._Cells._Doc(ms);

                        PdfPTable table1 = new PdfPTable(5);
                        // The three repeated rows here are the logo/company/period row, the spacer
                        // and the regacc title row; the column titles form the fourth row and are
                        // not among them.
                        table1.HeaderRows = 3;
                        table1.RunDirection = Share._Direction;
                        table1.DefaultCell.NoWrap = false;

                        // This report uses 90 percent of the page width, wider than the 80 used by
                        // the other two reports.
                        table1.WidthPercentage = 90;

                        iTextSharp.text.Image img;
                        using (source = langA._Cells.GetLogo())
                        {
                            using (var readAllBits = new MemoryStream(langA._Cells.ResizeImageAndroid(langA._Cells.ReadFully(source), 92, 92)))
                            {
                                img = iTextSharp.text.Image.GetInstance(readAllBits);
                                img.Border = Rectangle.NO_BORDER;
                                img.SetAbsolutePosition(0, document.PageSize.Height - 100);
                            }
                        }

                        cell = new PdfPCell(img) { Colspan = 1 };
                        cell.Border = Rectangle.NO_BORDER;
                        table1.AddCell(cell);

                        cell = new PdfPCell();
                        cell.PaddingRight = 10;
                        cell.Colspan = 2;
                        cell.RunDirection = _Direction;
                        cell.NoWrap = false;
                        cell.Border = Rectangle.NO_BORDER;
                        Paragraph p2 = new Paragraph(_comp?.Name, langA._Cells.footer);
                        p2.Alignment = Element.ALIGN_LEFT;
                        cell.AddElement(p2);
                        Paragraph p7 = new Paragraph(_comp?.Address, langA._Cells.footer);
                        p7.Alignment = Element.ALIGN_LEFT;
                        cell.AddElement(p7);
                        Paragraph p8 = new Paragraph(_comp?.Phone, langA._Cells.footer);
                        p8.Alignment = Element.ALIGN_LEFT;
                        cell.AddElement(p8);
                        table1.AddCell(cell);

                        // Period cell: from and to dates in yyyy-MM-dd, then the raw _initbal text
                        // with the currency.
                        cell = new PdfPCell();
                        cell.Colspan = 2;
                        cell.RunDirection = _Direction;
                        cell.NoWrap = false;
                        cell.Border = Rectangle.NO_BORDER;
                        Paragraph p3 = new Paragraph(MainActivity._resourceContainer.GetString("frDate") + _class._fromDate.ToString("yyyy-MM-dd"), langA._Cells.blackFont);
                        p3.Alignment = Element.ALIGN_LEFT;
                        cell.AddElement(p3);
                        Paragraph p4 = new Paragraph(MainActivity._resourceContainer.GetString("toDate") + _class._toDate.ToString("yyyy-MM-dd"), langA._Cells.blackFont);
                        p4.Alignment = Element.ALIGN_LEFT;
                        cell.AddElement(p4);
                        // Both branches add the same cell to the table; they differ only in the
                        // font of the opening balance line, which is footerRed when the parsed
                        // opening balance is negative.
                        if (balAcc >= 0)
                        {
                            Paragraph p5 = new Paragraph(_class._initbal + " " + _class.currency, langA._Cells.footer);
                            p5.Alignment = Element.ALIGN_LEFT;
                            cell.AddElement(p5);
                            table1.AddCell(cell);
                        }
                        else
                        {
                            Paragraph p5 = new Paragraph(_class._initbal + " " + _class.currency, langA._Cells.footerRed);
                            p5.Alignment = Element.ALIGN_LEFT;
                            cell.AddElement(p5);
                            table1.AddCell(cell);
                        }
                        //Enter empty cell row
                        cell = new PdfPCell(new Phrase(""));
                        cell.Colspan = 5;
                        cell.Border = Rectangle.NO_BORDER;
                        table1.AddCell(cell);

                        // regacc spans all five columns and forms the third repeated header row.
                        cell = new PdfPCell(new Phrase(regacc, langA._Cells.footer));
                        cell.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                        cell.Padding = 5;
                        cell.RunDirection = Share._Direction;
                        cell.NoWrap = false;
                        cell.Colspan = 5;
                        table1.AddCell(cell);

                        // Widths from the left edge for the single-account layout (RTL): date,
                        // details, debit, credit, balance.
                        table1.SetWidths(new float[] { 22f, 58f, 22f, 22f, 30f });

                        cell = new PdfPCell();
                        cell.Colspan = 5;
                        cell.BackgroundColor = langA._Cells.myColor1;

                        // A search name selects the single-account layout, whose running balance
                        // is seeded from the opening balance. An empty name selects the group
                        // layout, which shows each transaction's account holder and keeps no
                        // running balance.
                        if (!string.IsNullOrEmpty(_class._searchName))
                        {

                            //Add column header data on column header
                            cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("Bal"), langA._Cells.headFont));
                            cell.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                            cell.RunDirection = Share._Direction;
                            cell.NoWrap = false;
                            cell.BackgroundColor = langA._Cells.myColor1;
                            cell.FixedHeight = 30;
                            table1.AddCell(cell);

                            cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("_credit"), langA._Cells.headFont));
                            cell.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                            cell.RunDirection = Share._Direction;
                            cell.NoWrap = false;
                            cell.BackgroundColor = langA._Cells.myColor1;
                            cell.FixedHeight = 30;
                            table1.AddCell(cell);

                            cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("_debit"), langA._Cells.headFont));
                            cell.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                            cell.RunDirection = Share._Direction;
                            cell.NoWrap = false;
                            cell.FixedHeight = 30;
                            cell.BackgroundColor = langA._Cells.myColor1;
                            table1.AddCell(cell);

                            cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("Details"), langA._Cells.headFont));
                            cell.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                            cell.RunDirection = Share._Direction;
                            cell.NoWrap = false;
                            cell.BackgroundColor = langA._Cells.myColor1;
                            cell.FixedHeight = 30;
                            table1.AddCell(cell);

                            cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("Date"), langA._Cells.headFont));
                            cell.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                            cell.RunDirection = Share._Direction;
                            cell.NoWrap = false;
                            cell.BackgroundColor = langA._Cells.myColor1;
                            cell.FixedHeight = 30;
                            table1.AddCell(cell);

                            cell = new PdfPCell();
                            cell.Colspan = 6;

                            //Add data Rows for each column
                            for (int i = 0; i < _trans.Count; i++)
                            {
                                //total balance
                                if (_trans[i].Debit != 0)
                                    balAcc = balAcc - _trans[i].Debit;
                                if (_trans[i].Credit != 0)
                                    balAcc = balAcc + _trans[i].Credit;
                                // The running balance continues from the parsed opening balance.
                                // Example: an opening of 250 and a debit of 300 give -50 in
                                // redFont; a following credit of 80 gives 30 in the normal font.
                                if (balAcc >= 0)
                                {
                                    PdfPCell cell1 = new PdfPCell(new Phrase(string.Format(App.AmtFormat, balAcc), langA._Cells.font));
                                    cell1.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                                    table1.AddCell(cell1);
                                }
                                else
                                {
                                    PdfPCell cell1 = new PdfPCell(new Phrase(string.Format(App.AmtFormat, balAcc), langA._Cells.redFont));
                                    cell1.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                                    table1.AddCell(cell1);
                                }
                                PdfPCell cell2 = new PdfPCell(new Phrase(string.Format(App.AmtFormat, _trans[i].Credit)));
                                cell2.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                                table1.AddCell(cell2);

                                PdfPCell cell3 = new PdfPCell(new Phrase(string.Format(App.AmtFormat, _trans[i].Debit), langA._Cells.redFont));
                                cell3.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                                table1.AddCell(cell3);

                                PdfPCell cell4 = new PdfPCell(new Phrase(_trans[i].Note, langA._Cells.font));
                                cell4.RunDirection = _Direction;
                                cell4.NoWrap = false;
                                cell4.HorizontalAlignment = (int)Element.ALIGN_LEFT;
                                table1.AddCell(cell4);

                                PdfPCell cell5 = new PdfPCell(new Phrase(_trans[i].TranDate.ToString(App.RepTFormat), langA._Cells.font));
                                cell5.RunDirection = _Direction;
                                cell5.NoWrap = false;
                                cell5.HorizontalAlignment = (int)Element.ALIGN_LEFT;
                                table1.AddCell(cell5);
                            }
                        }
                        else
                        {
                            // For the group layout this second SetWidths replaces the earlier one,
                            // because the columns change to date, name, debit, credit, details from
                            // the left edge.
                            table1.SetWidths(new float[] { 22f, 35f, 22f, 22f, 59f });
                            //Add column header data on column header
                            cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("Details"), langA._Cells.headFont));
                            // The group titles are added in the same order as the row cells below:
                            // details, credit, debit, name and date.
                            cell.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                            cell.RunDirection = Share._Direction;
                            cell.NoWrap = false;
                            cell.BackgroundColor = langA._Cells.myColor1;
                            cell.FixedHeight = 30;
                            table1.AddCell(cell);

                            cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("_credit"), langA._Cells.headFont));
                            cell.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                            cell.RunDirection = Share._Direction;
                            cell.NoWrap = false;
                            cell.BackgroundColor = langA._Cells.myColor1;
                            cell.FixedHeight = 30;
                            table1.AddCell(cell);

                            cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("_debit"), langA._Cells.headFont));
                            cell.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                            cell.RunDirection = Share._Direction;
                            cell.NoWrap = false;
                            cell.BackgroundColor = langA._Cells.myColor1;
                            cell.FixedHeight = 30;
                            table1.AddCell(cell);

                            cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("Name"), langA._Cells.headFont));
                            cell.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                            cell.RunDirection = Share._Direction;
                            cell.NoWrap = false;
                            cell.BackgroundColor = langA._Cells.myColor1;
                            cell.FixedHeight = 30;
                            table1.AddCell(cell);

                            cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("Date"), langA._Cells.headFont));
                            cell.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                            cell.RunDirection = Share._Direction;
                            cell.NoWrap = false;
                            cell.BackgroundColor = langA._Cells.myColor1;
                            cell.FixedHeight = 30;
                            table1.AddCell(cell);

                            cell = new PdfPCell();
                            cell.Colspan = 6;

                            //Add data Rows for each column
                            for (int i = 0; i < _trans.Count; i++)
                            {
                                // Group rows follow the title order: note, credit, debit, account
                                // holder name and date.
                                PdfPCell cell1 = new PdfPCell(new Phrase(_trans[i].Note, langA._Cells.font));
                                cell1.RunDirection = _Direction;
                                cell1.NoWrap = false;
                                cell1.HorizontalAlignment = (int)Element.ALIGN_LEFT;
                                table1.AddCell(cell1);

                                PdfPCell cell2 = new PdfPCell(new Phrase(string.Format(App.AmtFormat, _trans[i].Credit)));
                                cell2.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                                table1.AddCell(cell2);

                                PdfPCell cell3 = new PdfPCell(new Phrase(string.Format(App.AmtFormat, _trans[i].Debit), langA._Cells.redFont));
                                cell3.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                                table1.AddCell(cell3);

                                // _trans[i].User must be set for group rows; a null User throws
                                // here and ends in the inner alert.
                                PdfPCell cell4 = new PdfPCell(new Phrase(_trans[i].User.Name, langA._Cells.font));
                                cell4.RunDirection = _Direction;
                                cell4.NoWrap = false;
                                cell4.HorizontalAlignment = (int)Element.ALIGN_LEFT;
                                table1.AddCell(cell4);

                                PdfPCell cell5 = new PdfPCell(new Phrase(_trans[i].TranDate.ToString(App.RepTFormat), langA._Cells.font));
                                cell5.RunDirection = _Direction;
                                cell5.NoWrap = false;
                                cell5.HorizontalAlignment = (int)Element.ALIGN_LEFT;
                                table1.AddCell(cell5);
                            }
                        }
                        // The summary rows share one fill color. The first summary row holds an
                        // empty cell, the credit sum, the debit sum and the Alltr label over two
                        // columns, five in total, which fits both layouts.
                        cell = new PdfPCell();
                        Paragraph p = new Paragraph("");
                        cell.AddElement(p);
                        cell.BackgroundColor = WebColors.GetRgbColor("#fffcba");
                        table1.AddCell(cell);

                        cell = new PdfPCell();
                        cell.BackgroundColor = WebColors.GetRgbColor("#fffcba");
                        cell.Padding = 5;
                        Paragraph p2a = new Paragraph(string.Format(App.AmtFormat, _trans.Sum(item => item.Credit)), langA._Cells.bluFont);
                        p2a.Alignment = Element.ALIGN_CENTER;
                        cell.AddElement(p2a);
                        table1.AddCell(cell);

                        cell = new PdfPCell();
                        cell.BackgroundColor = WebColors.GetRgbColor("#fffcba");
                        cell.Padding = 5;
                        Paragraph p3a = new Paragraph(string.Format(App.AmtFormat, _trans.Sum(item => item.Debit)), langA._Cells.footerRed);
                        p3a.Alignment = Element.ALIGN_CENTER;
                        cell.AddElement(p3a);
                        table1.AddCell(cell);

                        cell = new PdfPCell();
                        cell.BackgroundColor = WebColors.GetRgbColor("#fffcba");
                        cell.Padding = 5;
                        cell.RunDirection = Share._Direction;
                        cell.NoWrap = false;
                        Paragraph p4a = new Paragraph(MainActivity._resourceContainer.GetString("Alltr"), langA._Cells.footer);
                        p4a.Alignment = Element.ALIGN_LEFT;
                        cell.AddElement(p4a);
                        cell.Colspan = 2;
                        table1.AddCell(cell);

                        // diffDC is converted only to test its sign; the printed value is diffDC
                        // as concatenated. Zero counts as non-negative and uses diffc with footer;
                        // a negative value uses diffd with footerRed.
                        if (Convert.ToDecimal(_class.diffDC) >= 0)
                        {
                            cell = new PdfPCell(new Paragraph(MainActivity._resourceContainer.GetString("diffc") + _class.diffDC + " " + _class.currency, langA._Cells.footer));
                            cell.BackgroundColor = WebColors.GetRgbColor("#fffcba");
                            cell.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                            cell.RunDirection = Share._Direction;
                            cell.NoWrap = false;
                            cell.Colspan = 5;
                            cell.Padding = 5;
                            table1.AddCell(cell);
                        }
                        else
                        {
                            cell = new PdfPCell(new Paragraph(MainActivity._resourceContainer.GetString("diffd") + _class.diffDC + " " + _class.currency, langA._Cells.footerRed));
                            cell.BackgroundColor = WebColors.GetRgbColor("#fffcba");
                            cell.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                            cell.RunDirection = Share._Direction;
                            cell.NoWrap = false;
                            cell.Colspan = 5;
                            cell.Padding = 5;
                            table1.AddCell(cell);
                        }

                        // Current balance row on myColor3 in whiteFont: a non-negative _currentBal
                        // is labelled with the _credit text, a negative one with the _debit text.
                        cell = new PdfPCell();
                        cell.VerticalAlignment = iTextSharp.text.Element.ALIGN_LEFT;
                        cell.BackgroundColor = langA._Cells.myColor3;
                        string balance = string.Empty;
                        if (Convert.ToDecimal(_class._currentBal) >= 0)
                        {
                            balance = MainActivity._resourceContainer.GetString("_credit") + " : " + _class._currentBal + " " + _class.currency;
                        }
                        else
                        {
                            balance = MainActivity._resourceContainer.GetString("_debit") + " : " + _class._currentBal + " " + _class.currency;
                        }


                        cell.Colspan = 5;
                        cell.RunDirection = Share._Direction;
                        cell.NoWrap = false;
                        cell.Padding = 5;
                        // The label is built from the Current and Bal resources followed by the
                        // credit or debit text chosen above.
                        Paragraph p5tr = new Paragraph(MainActivity._resourceContainer.GetString("Current") + " " + MainActivity._resourceContainer.GetString("Bal") + " : " + balance, langA._Cells.whiteFont);
                        p5tr.Alignment = Element.ALIGN_LEFT;
                        cell.AddElement(p5tr);
                        table1.AddCell(cell);

                        //Enter DA at report foot
                        cell = new PdfPCell(new Paragraph(SmartAccount.Setting.Settings.ReportFooter, langA._Cells.blackFont));
                        cell.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                        cell.RunDirection = Share._Direction;
                        cell.NoWrap = false;
                        cell.Colspan = 5;
                        cell.Border = Rectangle.NO_BORDER;
                        cell.Padding = 10;
                        table1.AddCell(cell);

                        // Same order as in GetFontPath: the footer handler is attached, the table
                        // is added, and then the document and writer are closed.
                        writer.PageEvent = new Footer();
                        document.Add(table1);
                        document.Close();
                        writer.Close();


                        GetAppPath File = new GetAppPath();
                        // GetPath receives null as the file name here.
                        File.GetPath(ms, null);
                    }
                    catch (Exception ex)
                    {
                        // Errors during layout or saving show the alert with the exception
                        // message; the stream is still disposed by the using block.
                        Xamarin.Forms.Application.Current.MainPage.DisplayAlert(MainActivity._resourceContainer.GetString("error"), ex.Message, MainActivity._resourceContainer.GetString("ok"));
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches errors from the setup before the stream, such as bad casts or an opening
                // balance that does not parse.
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert(MainActivity._resourceContainer.GetString("error"), ex.Message, MainActivity._resourceContainer.GetString("ok"));
            }
        }
        /// <summary>
        /// Builds the balances summary PDF: one row per AccountDetails with last date, balance and
        /// account holder name, then an optional current balance row and the footer.
        /// </summary>
        public void TotalRep(List<object> trans)
        {
            // Same delegation rule as the other reports, here to langA._Cells.TotalRep.
            if (string.IsNullOrEmpty(SmartAccount.Setting.Settings.language))//first time install app
            {
                if (Xamarin.Forms.Device.FlowDirection == Xamarin.Forms.FlowDirection.LeftToRight)
                {
                    langA._Cells.TotalRep(trans);
                    return;
                }
            }
            else if (SmartAccount.Setting.Settings.language == "en-US")
            {
                langA._Cells.TotalRep(trans);
                return;
            }
            List<AccountDetails> _acc = null;
            RepClass _class = null;
            // trans is positional: 0 List of AccountDetails, 1 RepClass, 2 Company_INFO. These
            // casts and the title built below run outside the try, so their exceptions go to the
            // caller instead of the alert.
            _acc = (List<SmartAccount.Models.AccountDetails>)trans[0];
            _class = (SmartAccount.Models.RepClass)trans[1];
            _comp = (SmartAccount.Models.Company_INFO)trans[2];
            string regacc = string.Empty;

            // An empty currency selects the FStanding title with the search name and group.
            // Otherwise the Allbal title follows the same three cases as in DetailReport.
            if (string.IsNullOrEmpty(_class?.currency))
            {
                regacc = MainActivity._resourceContainer.GetString("FStanding") + " # " + _class._searchName + " # " + _class.CurrGroup;
            }
            else
            {
                if (string.IsNullOrEmpty(_class._searchName))
                {
                    regacc = MainActivity._resourceContainer.GetString("Allbal") + " # " + _class.CurrGroup + " # " + _class.currency;
                }
                else if (_class._searchName == MainActivity._resourceContainer.GetString("Treasury") || _class._searchName == MainActivity._resourceContainer.GetString("eqCapital"))
                {
                    regacc = MainActivity._resourceContainer.GetString("Allbal") + " # " + _class._searchName + " # " + _class.currency;
                }
                else
                {
                    regacc = MainActivity._resourceContainer.GetString("Allbal") + " # " + _class._searchName + " # " + _class.CurrGroup + " # " + _class.currency;
                }
            }

            // Failures inside this try show the alert; the stream is disposed by the using block
            // either way.
            using (MemoryStream ms = new MemoryStream())
            {
                try
                {
                    var (document, writer) = langA._Cells._Doc(ms);
                    // Three columns. The first row is the logo in one column plus date and company
                    // in two, followed by the spacer and the title row; these are the three
                    // repeated header rows.
                    PdfPTable table1 = new PdfPTable(3);
                    table1.HeaderRows = 3;
                    table1.RunDirection = Share._Direction;
                    table1.DefaultCell.NoWrap = false;

                    table1.WidthPercentage = 80;

                    iTextSharp.text.Image img;
                    using (source = langA._Cells.GetLogo())
                    {
                        using (var readAllBits = new MemoryStream(langA._Cells.ResizeImageAndroid(langA._Cells.ReadFully(source), 92, 92)))
                        {
                            img = iTextSharp.text.Image.GetInstance(readAllBits);
                            img.SetAbsolutePosition(0, document.PageSize.Height - 100);
                        }
                    }

                    cell = new PdfPCell(img) { Colspan = 1 };
                    cell.Border = Rectangle.NO_BORDER;
                    table1.AddCell(cell);

                    cell = new PdfPCell();
                    cell.Colspan = 2;
                    cell.RunDirection = _Direction;
                    cell.NoWrap = false;
                    cell.Border = Rectangle.NO_BORDER;
                    // The printed date is the device's current date, not a date taken from
                    // RepClass.
                    Paragraph p0 = new Paragraph(MainActivity._resourceContainer.GetString("Date") + " : " + System.DateTime.Now.ToString("yyyy-MM-dd"), langA._Cells.footer);
                    p0.Alignment = Element.ALIGN_LEFT;
                    cell.AddElement(p0);
                    Paragraph p2 = new Paragraph(_comp?.Name, langA._Cells.footer);
                    p2.Alignment = Element.ALIGN_LEFT;
                    cell.AddElement(p2);
                    Paragraph p7 = new Paragraph(_comp?.Address, langA._Cells.footer);
                    p7.Alignment = Element.ALIGN_LEFT;
                    cell.AddElement(p7);
                    Paragraph p8 = new Paragraph(_comp?.Phone, langA._Cells.footer);
                    p8.Alignment = Element.ALIGN_LEFT;
                    cell.AddElement(p8);
                    table1.AddCell(cell);

                    //Enter empty cell row
                    cell = new PdfPCell(new Phrase(""));
                    cell.Colspan = 3;
                    cell.Border = Rectangle.NO_BORDER;
                    table1.AddCell(cell);

                    // regacc spans all three columns as the title row.
                    cell = new PdfPCell(new Phrase(regacc, langA._Cells.footer));
                    cell.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                    cell.Padding = 5;
                    cell.RunDirection = Share._Direction;
                    cell.NoWrap = false;
                    cell.Colspan = 3;
                    table1.AddCell(cell);

                    // Widths from the left edge (RTL): name, balance, last date/payment. Relative
                    // widths are 70:50:30.
                    table1.SetWidths(new float[] { 70f, 50f, 30f });

                    cell = new PdfPCell();
                    cell.Colspan = 2;
                    cell.BackgroundColor = langA._Cells.myColor1;
                    // Column titles are added as Payment, Bal, then a name title; the data rows
                    // add last date, balance and name in the same order.
                    cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("Payment"), langA._Cells.headFont));
                    cell.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                    cell.RunDirection = Share._Direction;
                    cell.NoWrap = false;
                    cell.BackgroundColor = langA._Cells.myColor1;
                    cell.FixedHeight = 30;
                    table1.AddCell(cell);

                    cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("Bal"), langA._Cells.headFont));
                    cell.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                    cell.RunDirection = Share._Direction;
                    cell.NoWrap = false;
                    cell.BackgroundColor = langA._Cells.myColor1;
                    cell.FixedHeight = 30;
                    table1.AddCell(cell);

                    string name;
                    // With no currency, the name title is the lblcur text up to its first colon;
                    // for example 'X: ' gives 'X'. An lblcur without a colon makes IndexOf return
                    // -1 and Substring throw, which ends in the alert.
                    if (string.IsNullOrEmpty(_class?.currency))
                        name = MainActivity._resourceContainer.GetString("lblcur").Substring(0, MainActivity._resourceContainer.GetString("lblcur").IndexOf(":"));
                    else
                        name = MainActivity._resourceContainer.GetString("Name");

                    cell = new PdfPCell(new Phrase(name, langA._Cells.headFont));
                    cell.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                    cell.RunDirection = Share._Direction;
                    cell.NoWrap = false;
                    cell.BackgroundColor = langA._Cells.myColor1;
                    cell.FixedHeight = 30;
                    table1.AddCell(cell);

                    //Add data Rows for each column
                    for (int i = 0; i < _acc.Count; i++)
                    {

                        // LastDate is printed as given, without App formatting.
                        PdfPCell cell1 = new PdfPCell(new Phrase(_acc[i].LastDate, langA._Cells.font));
                        cell1.RunDirection = _Direction;
                        cell1.NoWrap = false;
                        cell1.HorizontalAlignment = (int)Element.ALIGN_LEFT;
                        table1.AddCell(cell1);
                        // Negative balances use redFont; zero and above use the normal font.
                        if (_acc[i].AccBalance >= 0)
                        {
                            cell1 = new PdfPCell(new Phrase(string.Format(App.AmtFormat, _acc[i].AccBalance), langA._Cells.font));
                            cell1.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                            table1.AddCell(cell1);
                        }
                        else
                        {
                            cell1 = new PdfPCell(new Phrase(string.Format(App.AmtFormat, _acc[i].AccBalance), langA._Cells.redFont));
                            cell1.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                            table1.AddCell(cell1);
                        }
                        // The name cell reads _acc[i].User.Name, so each AccountDetails needs its
                        // User set.
                        cell1 = new PdfPCell(new Phrase(_acc[i].User.Name, langA._Cells.font));
                        cell1.Padding = 5;
                        cell1.RunDirection = _Direction;
                        cell1.NoWrap = false;
                        cell1.HorizontalAlignment = (int)Element.ALIGN_LEFT;
                        table1.AddCell(cell1);
                    }
                    // The current balance row appears only when a currency is set, the same cases
                    // as the Allbal titles; the FStanding report goes straight from the rows to
                    // the footer.
                    if (!string.IsNullOrEmpty(_class?.currency))
                    {
                        cell = new PdfPCell();
                        cell.VerticalAlignment = iTextSharp.text.Element.ALIGN_LEFT;
                        cell.BackgroundColor = langA._Cells.myColor3;
                        string balance = string.Empty;
                        // Same sign test as in DetailReport: a non-negative value gets the _credit
                        // label, a negative one the _debit label.
                        if (Convert.ToDecimal(_class._currentBal) >= 0)
                        {
                            balance = MainActivity._resourceContainer.GetString("_credit") + " : " + _class._currentBal + " " + _class.currency;
                        }
                        else
                        {
                            balance = MainActivity._resourceContainer.GetString("_debit") + " :  " + _class._currentBal + " " + _class.currency;
                        }

                        cell.Colspan = 3;
                        cell.RunDirection = Share._Direction;
                        cell.NoWrap = false;
                        cell.Padding = 5;
                        Paragraph p5tr = new Paragraph(balance, langA._Cells.whiteFont);
                        p5tr.Alignment = Element.ALIGN_LEFT;
                        cell.AddElement(p5tr);
                        table1.AddCell(cell);
                    }
                    //Enter DA at report foot
                    cell = new PdfPCell(new Paragraph(SmartAccount.Setting.Settings.ReportFooter, langA._Cells.blackFont));
                    // The footer spans all three columns without a border.
                    cell.HorizontalAlignment = (int)Element.ALIGN_CENTER;
                    cell.RunDirection = Share._Direction;
                    cell.NoWrap = false;
                    cell.Colspan = 3;
                    cell.Border = Rectangle.NO_BORDER;
                    cell.Padding = 10;
                    table1.AddCell(cell);

                    // As in the other builders, the footer handler is attached before Add and the
                    // document is closed before GetPath.
                    writer.PageEvent = new Footer();
                    document.Add(table1);
                    document.Close();
                    writer.Close();


                    GetAppPath File = new GetAppPath();
                    // GetPath receives null as the file name.
                    File.GetPath(ms, null);
                }
                catch (Exception ex)
                {
                    Xamarin.Forms.Application.Current.MainPage.DisplayAlert(MainActivity._resourceContainer.GetString("error"), ex.Message, MainActivity._resourceContainer.GetString("ok"));
                }
            }
        }
        /// <summary>
        /// Requests storage read permission, then storage write only if read was granted, and shows
        /// an alert with fixed English text when either is refused. It is async void, so callers
        /// cannot await it and go on as soon as its first await yields.
        /// </summary>
        public async void Checkperm()
        {
            var status = !await Call.Call.RequestPermission<Permissions.StorageRead>();
            // Short-circuit: when read is refused, status is true and the write request is
            // skipped.
            if (status || !await Call.Call.RequestPermission<Permissions.StorageWrite>())
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Need storage", "Request storage permission", "OK");
                return;
            }

        }
        /// <summary>
        /// Routes a request by its arguments: a file name with the title SmartAccountantP opens a
        /// photo viewer, a null file name shares message as text, and any other file name goes to
        /// DoShare.
        /// </summary>
        public Task Show(string title, string message, string fileName)
        {
            // Checkperm is not awaited, so the branches below start while a permission prompt may
            // still be open.
            Checkperm();
            if (fileName != null && title == "SmartAccountantP")
            {
                string root = LocalFileHelper.GetRoot();
                // Photos are looked up under SmartAcc/Photos beneath LocalFileHelper.GetRoot().
                string sdPath = root + "/SmartAcc/Photos/" + fileName;
                File file = new File(sdPath);

                Uri uri;
                if ((int)Android.OS.Build.VERSION.SdkInt >= 24)
                {
                    uri = FileProvider.GetUriForFile(global::Android.App.Application.Context, "com.companyname.SmartAccount.fileprovider", file);
                }
                else
                {
                    uri = Uri.Parse("file://" + sdPath);
                }
                var intent = new Intent(Intent.ActionView);
                intent.SetDataAndType(uri, "image/*");
                // SetFlags replaces all earlier flags with this combination;
                // GrantReadUriPermission lets the viewer read the content URI.
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearWhenTaskReset | ActivityFlags.GrantReadUriPermission);
                global::Android.App.Application.Context.StartActivity(intent);
                return Task.FromResult(true);
            }
            else if (fileName == null)
            {
                // ShareMessage's Task of bool is returned as a plain Task, so its result is not
                // visible to this caller.
                return ShareMessage(title, message);
            }
            else
            {
                // DoShare runs synchronously; the completed task returned after it carries no
                // result from it.
                DoShare(title, message, fileName);
                return Task.FromResult(true);
            }
        }
        /// <summary>
        /// Shares a saved file. It picks a MIME type from the extension, builds the path under
        /// SmartAcc, turns it into a URI, and then either hands it to OpenOtherApplication or opens
        /// a chooser.
        /// </summary>
        private void DoShare(string title, string message, string fileName)
        {
            // The extension is everything after the last dot, lowercased. Example: 'Report.PDF'
            // gives 'pdf' and application/pdf. With no dot, LastIndexOf returns -1, so the whole
            // lowercased name becomes the extension and falls to the default type.
            string ext = fileName.Substring(fileName.LastIndexOf(".") + 1).ToLower();
            string mimeType = string.Empty;
            switch (ext)
            {
                case "pdf":
                    mimeType = "application/pdf";
                    break;
                case "png":
                    mimeType = "image/png";
                    break;
                case "jpg":
                    mimeType = "image/jpg";
                    break;
                default:
                    mimeType = "application/octetstream";
                    break;
            }
            string root = LocalFileHelper.GetRoot();
            string sdPath;
            // message also selects the folder: Voucher files sit directly under SmartAcc, and
            // everything else under SmartAcc/Backup.
            if (message == "Voucher")
                sdPath = root + "/SmartAcc/" + fileName;
            else
                sdPath = root + "/SmartAcc/Backup/" + fileName;

            File file = new Java.IO.File(sdPath);

            Uri uri;
            // Same API 24 split as in Show: a content URI from FileProvider, or a file URI on
            // older versions.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 24)
            {
                uri = FileProvider.GetUriForFile(global::Android.App.Application.Context, "com.companyname.SmartAccount.fileprovider", file);
            }
            else
            {
                uri = Uri.Parse("file://" + sdPath);
            }
            // The title SmartApp diverts to OpenOtherApplication, which targets one package; any
            // other title shows the system chooser.
            if (title == "SmartApp")
            {
                OpenOtherApplication(uri, mimeType, message, title);
                return;
            }

            var intent = new Intent(Intent.ActionSend);
            intent.SetType(mimeType);
            intent.PutExtra(Intent.ExtraStream, uri);
            intent.PutExtra(Intent.ExtraText, string.Empty);
            intent.PutExtra(Intent.ExtraSubject, message ?? string.Empty);
            // CreateChooser wraps the send intent so the user picks the receiving app; title, or
            // an empty string when null, is the chooser heading.
            var chooserIntent = Intent.CreateChooser(intent, title ?? string.Empty);
            chooserIntent.SetFlags(ActivityFlags.ClearTop);
            chooserIntent.SetFlags(ActivityFlags.NewTask);
            _context.StartActivity(chooserIntent);
        }

        /// <summary>
        /// Shares plain text through the system chooser and reports whether the intent could be
        /// started; options is not used.
        /// </summary>
        public Task<bool> ShareMessage(string title, string message, string options = null)
        {
            Checkperm();
            // This check sits before the try, so a null message reaches the caller as
            // ArgumentNullException instead of the alert.
            if (message == null)
                throw new ArgumentNullException(nameof(message));

            try
            {
                // The list holds exactly message, since null was rejected above, so the joined
                // text equals message.
                var stringList = new List<string>();
                if (message != null)
                    stringList.Add(message);

                Intent intent = new Intent(Intent.ActionSend);
                intent.SetType("text/plain");
                intent.PutExtra(Intent.ExtraText, string.Join(Environment.NewLine, stringList));
                var chooserIntent = Intent.CreateChooser(intent, title ?? string.Empty);
                chooserIntent.SetFlags(ActivityFlags.ClearTop);
                chooserIntent.SetFlags(ActivityFlags.NewTask);
                _context.StartActivity(chooserIntent);

                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                // A failure is shown as an alert and returned as false; the alert task is not
                // awaited.
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Unable to share: ", ex.Message, "Ok");
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Builds a voucher PDF from two three-column tables. table1 holds the logo, company,
        /// title, dates, parties, amount, details and signature rows, and table2 holds the note
        /// bar. IsSharing decides whether the saved file is then shared through DoShare or only
        /// saved.
        /// </summary>
        public void Voucher(SmartAccount.Models.Voucher voucher, bool IsSharing)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                try
                {
                    // The right-to-left branch below adds each row's cells already mirrored, so
                    // the tables themselves run left to right.
                    PdfPTable table2 = new PdfPTable(3)
                    {
                        RunDirection = PdfWriter.RUN_DIRECTION_LTR,
                        WidthPercentage = 80
                    };
                    var (document, writer) = langA._Cells._Doc(ms);


                    PdfPTable table1 = new PdfPTable(3) { RunDirection = PdfWriter.RUN_DIRECTION_LTR, WidthPercentage = 80 };
                    // The first widths put the narrow third column on the right: 24 of 104 in
                    // table1, about 23 percent, and 11 of 91 in table2, about 12 percent. This
                    // narrow column holds most labels; the left-to-right branch reverses both
                    // arrays.
                    table2.SetWidths(new float[] { 40f, 40f, 11f });
                    table1.SetWidths(new float[] { 40f, 40f, 24f });

                    iTextSharp.text.Image img;
                    using (source = langA._Cells.GetLogo())
                    {
                        using (var readAllBits = new MemoryStream(langA._Cells.ResizeImageAndroid(langA._Cells.ReadFully(source), 92, 92)))
                        {
                            img = iTextSharp.text.Image.GetInstance(readAllBits);
                            img.SetAbsolutePosition(0, document.PageSize.Height - 100);
                        }
                    }
                    // In right-to-left mode each row mostly adds its value cell before its label,
                    // so the label lands in the right-hand column; the else branch adds them the
                    // other way round. In both branches the colspans of a row must total three, or
                    // the following cells shift into the wrong row.
                    if (_Direction == PdfWriter.RUN_DIRECTION_RTL)
                    {
                        // With company info the top row is the logo, an empty gap and the company
                        // lines; without it the logo alone spans all three columns, centered.
                        if (voucher.Info != null)
                        {
                            cell = new PdfPCell(img) { Colspan = 1, RunDirection = _Direction };
                            cell.Border = Rectangle.NO_BORDER;
                            cell.HorizontalAlignment = PdfPCell.ALIGN_RIGHT;
                            table1.AddCell(cell);

                            cell = new PdfPCell(new Phrase("")) { Colspan = 1 };
                            cell.Border = Rectangle.NO_BORDER;
                            cell.RunDirection = _Direction;
                            table1.AddCell(cell);

                            cell = new PdfPCell() { Colspan = 1, VerticalAlignment = iTextSharp.text.Element.ALIGN_CENTER, RunDirection = _Direction };
                            cell.Border = Rectangle.NO_BORDER;
                            Paragraph p2 = new Paragraph(voucher.Info?.Name, langA._Cells.footer);
                            p2.Alignment = Element.ALIGN_LEFT;
                            cell.AddElement(p2);
                            Paragraph p7 = new Paragraph(voucher.Info?.Address, langA._Cells.footer);
                            p7.Alignment = Element.ALIGN_LEFT;
                            cell.AddElement(p7);
                            Paragraph p8 = new Paragraph(voucher.Info?.Phone, langA._Cells.footer);
                            p8.Alignment = Element.ALIGN_LEFT;
                            cell.AddElement(p8);
                            table1.AddCell(cell);
                        }
                        else
                        {
                            cell = new PdfPCell(img) { Colspan = 3 };
                            cell.Border = Rectangle.NO_BORDER;
                            cell.RunDirection = _Direction;
                            cell.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                            table1.AddCell(cell);
                        }
                        // An empty full-width cell with only its bottom border, in myColor3, draws
                        // a rule under the header.
                        cell = new PdfPCell(new Phrase("")) { Colspan = 3, RunDirection = _Direction, PaddingTop = 10, PaddingBottom = 10 };
                        cell.BorderWidthLeft = 0;
                        cell.BorderWidthRight = 0;
                        cell.BorderWidthTop = 0;
                        cell.BorderColorBottom = langA._Cells.myColor3;
                        table1.AddCell(cell);

                        // The title spans the full row in the title font.
                        cell = new PdfPCell(new Phrase(voucher.Title, langA._Cells.title)) { NoWrap = false, Colspan = 3, HorizontalAlignment = PdfPCell.ALIGN_CENTER, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        table1.AddCell(cell);

                        // DocNumber takes the left column and the date the two columns to its
                        // right.
                        cell = new PdfPCell(new Phrase(voucher.DocNumber, langA._Cells.redFont)) { NoWrap = false, Colspan = 1, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        cell.HorizontalAlignment = PdfPCell.ALIGN_RIGHT;
                        table1.AddCell(cell);



                        cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("Date") + " : " + voucher.TranDate, langA._Cells.font)) { NoWrap = false, Colspan = 2, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        table1.AddCell(cell);

                        // Currency sits in one column of the row that carries the due date, with
                        // the same bottom rule.
                        cell = new PdfPCell(new Phrase(voucher.Currency, langA._Cells.font)) { NoWrap = false, Colspan = 1, PaddingTop = 5, PaddingBottom = 10, RunDirection = _Direction };
                        cell.BorderWidthLeft = 0;
                        cell.BorderWidthRight = 0;
                        cell.BorderWidthTop = 0;
                        cell.HorizontalAlignment = PdfPCell.ALIGN_RIGHT;
                        cell.BorderColorBottom = langA._Cells.myColor3;
                        table1.AddCell(cell);

                        // An empty DueDate prints a single space, so the row keeps its padding and
                        // underline.
                        if (string.IsNullOrEmpty(voucher.DueDate))
                        {
                            cell = new PdfPCell(new Phrase(" ")) { NoWrap = false, Colspan = 2, PaddingTop = 5, PaddingBottom = 10, RunDirection = _Direction };
                            cell.BorderWidthLeft = 0;
                            cell.BorderWidthRight = 0;
                            cell.BorderWidthTop = 0;
                            cell.BorderColorBottom = langA._Cells.myColor3;
                            table1.AddCell(cell);
                        }
                        else
                        {
                            cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("dDate") + " : " + voucher.DueDate, langA._Cells.font)) { NoWrap = false, Colspan = 2, PaddingTop = 5, PaddingBottom = 10, RunDirection = _Direction };
                            cell.BorderColorBottom = langA._Cells.myColor3;
                            cell.BorderWidthLeft = 0;
                            cell.BorderWidthRight = 0;
                            cell.BorderWidthTop = 0;
                            table1.AddCell(cell);
                        }

                        // Each party, amount, cheque and details row pairs a two-column value with
                        // a one-column label in bluFont.
                        cell = new PdfPCell(new Phrase(voucher.CustName, langA._Cells.font)) { NoWrap = false, Colspan = 2, PaddingTop = 10, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        table1.AddCell(cell);

                        cell = new PdfPCell(new Phrase(voucher.BNFT, langA._Cells.bluFont)) { NoWrap = false, Colspan = 1, PaddingTop = 10, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        table1.AddCell(cell);

                        cell = new PdfPCell(new Phrase(voucher.Amount, langA._Cells.font)) { NoWrap = false, Colspan = 2, VerticalAlignment = iTextSharp.text.Element.ALIGN_BOTTOM, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        table1.AddCell(cell);

                        cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("AmountV"), langA._Cells.bluFont)) { NoWrap = false, Colspan = 1, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        table1.AddCell(cell);

                        // The CashV row is added only when CheckTransNo has text; otherwise the
                        // details row follows directly.
                        if (!string.IsNullOrEmpty(voucher.CheckTransNo))
                        {
                            cell = new PdfPCell(new Phrase(voucher.CheckTransNo, langA._Cells.font)) { NoWrap = false, Colspan = 2, PaddingTop = 5, PaddingBottom = 5 };
                            cell.Border = Rectangle.NO_BORDER;
                            cell.VerticalAlignment = iTextSharp.text.Element.ALIGN_BOTTOM;
                            cell.RunDirection = _Direction;
                            table1.AddCell(cell);

                            cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("CashV"), langA._Cells.bluFont)) { NoWrap = false, Colspan = 1, PaddingTop = 5, PaddingBottom = 5, RunDirection = _Direction };
                            cell.Border = Rectangle.NO_BORDER;
                            table1.AddCell(cell);
                        }

                        // Empty or whitespace-only details print a dotted line in the dott font
                        // instead.
                        if (string.IsNullOrWhiteSpace(voucher.VoucherDetails))
                        {
                            cell = new PdfPCell(new Phrase("..............................................................................", langA._Cells.dott)) { NoWrap = false, Colspan = 2, PaddingTop = 5, PaddingBottom = 5, RunDirection = _Direction };
                            cell.Border = Rectangle.NO_BORDER;
                            table1.AddCell(cell);
                        }
                        else
                        {
                            cell = new PdfPCell(new Phrase(voucher.VoucherDetails, langA._Cells.font)) { NoWrap = false, Colspan = 2, PaddingTop = 5, PaddingBottom = 5, RunDirection = _Direction };
                            cell.Border = Rectangle.NO_BORDER;
                            table1.AddCell(cell);
                        }

                        cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("Being"), langA._Cells.bluFont)) { NoWrap = false, Colspan = 1, PaddingTop = 5, PaddingBottom = 5, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        table1.AddCell(cell);

                        // Signature block: the Receiver label, a blank middle cell and the
                        // accountant name, then dotted lines under both names with the same blank
                        // middle.
                        cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("Receiver"), langA._Cells.bluFont)) { NoWrap = false, Colspan = 1, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        cell.Padding = 5;
                        cell.HorizontalAlignment = Element.ALIGN_CENTER;
                        table1.AddCell(cell);

                        cell = new PdfPCell(new Phrase(" ")) { NoWrap = false, Colspan = 1, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        cell.Padding = 5;
                        table1.AddCell(cell);

                        cell = new PdfPCell(new Phrase(voucher.Accountant, langA._Cells.bluFont)) { NoWrap = false, Colspan = 1, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        cell.HorizontalAlignment = Element.ALIGN_CENTER;
                        cell.Padding = 5;
                        table1.AddCell(cell);

                        cell = new PdfPCell(new Phrase("......................", langA._Cells.dott)) { NoWrap = false, Colspan = 1, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        cell.HorizontalAlignment = Element.ALIGN_CENTER;
                        table1.AddCell(cell);

                        cell = new PdfPCell(new Phrase(" ")) { NoWrap = false, Colspan = 1, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        table1.AddCell(cell);

                        cell = new PdfPCell(new Phrase("......................", langA._Cells.dott)) { NoWrap = false, Colspan = 1, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        cell.HorizontalAlignment = Element.ALIGN_CENTER;
                        table1.AddCell(cell);

                        // Spacer row before the note table.
                        cell = new PdfPCell(new Phrase("")) { Colspan = 3, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        cell.Padding = 10;
                        table1.AddCell(cell);

                        // The note bar goes into table2: note text over two columns and the Note
                        // label in the narrow column, both on myColor3 in whiteFont.
                        cell = new PdfPCell(new Phrase(voucher.Note, langA._Cells.whiteFont)) { NoWrap = false, RunDirection = _Direction, Colspan = 2, Padding = 5, VerticalAlignment = iTextSharp.text.Element.ALIGN_CENTER };
                        cell.Border = Rectangle.NO_BORDER;
                        cell.BackgroundColor = langA._Cells.myColor3;
                        table2.AddCell(cell);
                        cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("Note"), langA._Cells.whiteFont)) { NoWrap = false, RunDirection = _Direction, Colspan = 1, Padding = 5, VerticalAlignment = iTextSharp.text.Element.ALIGN_CENTER };
                        cell.Border = Rectangle.NO_BORDER;
                        cell.BackgroundColor = langA._Cells.myColor3;
                        table2.AddCell(cell);
                    }
                    else
                    {
                        // The left-to-right layout reverses the width arrays so the narrow column
                        // comes first; these calls replace the widths set above.
                        table2.SetWidths(new float[] { 11f, 40f, 40f });
                        table1.SetWidths(new float[] { 24f, 40f, 40f });
                        // With company info, the company lines come first and the logo last, the
                        // mirror of the right-to-left row.
                        if (voucher.Info != null)
                        {
                            cell = new PdfPCell() { Colspan = 1, VerticalAlignment = iTextSharp.text.Element.ALIGN_CENTER, RunDirection = _Direction };
                            cell.Border = Rectangle.NO_BORDER;
                            Paragraph p2 = new Paragraph(voucher.Info?.Name, langA._Cells.footer);
                            p2.Alignment = Element.ALIGN_LEFT;
                            cell.AddElement(p2);
                            Paragraph p7 = new Paragraph(voucher.Info?.Address, langA._Cells.footer);
                            p7.Alignment = Element.ALIGN_LEFT;
                            cell.AddElement(p7);
                            Paragraph p8 = new Paragraph(voucher.Info?.Phone, langA._Cells.footer);
                            p8.Alignment = Element.ALIGN_LEFT;
                            cell.AddElement(p8);
                            table1.AddCell(cell);

                            cell = new PdfPCell(new Phrase("")) { Colspan = 1 };
                            cell.Border = Rectangle.NO_BORDER;
                            cell.RunDirection = _Direction;
                            table1.AddCell(cell);

                            cell = new PdfPCell(img) { Colspan = 1, RunDirection = _Direction };
                            cell.Border = Rectangle.NO_BORDER;
                            cell.HorizontalAlignment = PdfPCell.ALIGN_RIGHT;
                            table1.AddCell(cell);
                        }
                        else
                        {
                            cell = new PdfPCell(img) { Colspan = 3 };
                            cell.Border = Rectangle.NO_BORDER;
                            cell.RunDirection = _Direction;
                            cell.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                            table1.AddCell(cell);
                        }
                        // Same bottom rule under the header as in the right-to-left branch.
                        cell = new PdfPCell(new Phrase("")) { Colspan = 3, RunDirection = _Direction, PaddingTop = 10, PaddingBottom = 10 };
                        cell.BorderWidthLeft = 0;
                        cell.BorderWidthRight = 0;
                        cell.BorderWidthTop = 0;
                        cell.BorderColorBottom = langA._Cells.myColor3;
                        table1.AddCell(cell);

                        cell = new PdfPCell(new Phrase(voucher.Title, langA._Cells.title)) { NoWrap = false, Colspan = 3, HorizontalAlignment = PdfPCell.ALIGN_CENTER, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        table1.AddCell(cell);

                        cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("Date") + " : " + voucher.TranDate, langA._Cells.font)) { NoWrap = false, Colspan = 2, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        table1.AddCell(cell);

                        cell = new PdfPCell(new Phrase(voucher.DocNumber, langA._Cells.redFont)) { NoWrap = false, Colspan = 1, RunDirection = _Direction, HorizontalAlignment = PdfPCell.ALIGN_RIGHT };
                        cell.Border = Rectangle.NO_BORDER;
                        table1.AddCell(cell);

                        // An empty DueDate again prints a single space so the underline row keeps
                        // its shape.
                        if (string.IsNullOrEmpty(voucher.DueDate))
                        {
                            cell = new PdfPCell(new Phrase(" ")) { NoWrap = false, Colspan = 2, PaddingTop = 5, PaddingBottom = 10, RunDirection = _Direction };
                            cell.BorderWidthLeft = 0;
                            cell.BorderWidthRight = 0;
                            cell.BorderWidthTop = 0;
                            cell.BorderColorBottom = langA._Cells.myColor3;
                            table1.AddCell(cell);
                        }
                        else
                        {
                            cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("dDate") + " : " + voucher.DueDate, langA._Cells.font)) { NoWrap = false, Colspan = 2, PaddingTop = 5, PaddingBottom = 10, RunDirection = _Direction };
                            cell.BorderColorBottom = langA._Cells.myColor3;
                            cell.BorderWidthLeft = 0;
                            cell.BorderWidthRight = 0;
                            cell.BorderWidthTop = 0;
                            table1.AddCell(cell);
                        }

                        cell = new PdfPCell(new Phrase(voucher.Currency, langA._Cells.font)) { NoWrap = false, Colspan = 1, PaddingTop = 5, PaddingBottom = 10, RunDirection = _Direction };
                        cell.BorderWidthLeft = 0;
                        cell.BorderWidthRight = 0;
                        cell.BorderWidthTop = 0;
                        cell.HorizontalAlignment = PdfPCell.ALIGN_RIGHT;
                        cell.BorderColorBottom = langA._Cells.myColor3;
                        table1.AddCell(cell);

                        // The BNFT label comes first, then CustName over two columns, the mirror
                        // of the right-to-left order.
                        cell = new PdfPCell(new Phrase(voucher.BNFT, langA._Cells.bluFont)) { NoWrap = false, Colspan = 1, PaddingTop = 10, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        table1.AddCell(cell);

                        cell = new PdfPCell(new Phrase(voucher.CustName, langA._Cells.font)) { NoWrap = false, Colspan = 2, PaddingTop = 10, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        table1.AddCell(cell);

                        cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("AmountV"), langA._Cells.bluFont)) { NoWrap = false, Colspan = 1, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        table1.AddCell(cell);

                        cell = new PdfPCell(new Phrase(voucher.Amount, langA._Cells.font)) { NoWrap = false, Colspan = 2, VerticalAlignment = iTextSharp.text.Element.ALIGN_BOTTOM, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        table1.AddCell(cell);

                        // The cheque row is added only when CheckTransNo has text.
                        if (!string.IsNullOrEmpty(voucher.CheckTransNo))
                        {
                            cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("CashV"), langA._Cells.bluFont)) { NoWrap = false, Colspan = 1, PaddingTop = 5, PaddingBottom = 5, RunDirection = _Direction };
                            cell.Border = Rectangle.NO_BORDER;
                            table1.AddCell(cell);

                            cell = new PdfPCell(new Phrase(voucher.CheckTransNo, langA._Cells.font)) { NoWrap = false, Colspan = 2, PaddingTop = 5, PaddingBottom = 5 };
                            cell.Border = Rectangle.NO_BORDER;
                            cell.VerticalAlignment = iTextSharp.text.Element.ALIGN_BOTTOM;
                            cell.RunDirection = _Direction;
                            table1.AddCell(cell);
                        }

                        cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("Being"), langA._Cells.bluFont)) { NoWrap = false, Colspan = 1, PaddingTop = 5, PaddingBottom = 5, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        table1.AddCell(cell);

                        // Empty or whitespace-only details again print the dotted placeholder
                        // line.
                        if (string.IsNullOrWhiteSpace(voucher.VoucherDetails))
                        {
                            cell = new PdfPCell(new Phrase("..............................................................................", langA._Cells.dott)) { NoWrap = false, Colspan = 2, PaddingTop = 5, PaddingBottom = 5, RunDirection = _Direction };
                            cell.Border = Rectangle.NO_BORDER;
                            table1.AddCell(cell);
                        }
                        else
                        {
                            cell = new PdfPCell(new Phrase(voucher.VoucherDetails, langA._Cells.bluFont)) { NoWrap = false, Colspan = 2, PaddingTop = 5, PaddingBottom = 5, RunDirection = _Direction };
                            cell.Border = Rectangle.NO_BORDER;
                            table1.AddCell(cell);
                        }

                        // The signature block is mirrored: accountant name, blank, Receiver, then
                        // dotted lines under them.
                        cell = new PdfPCell(new Phrase(voucher.Accountant, langA._Cells.bluFont)) { NoWrap = false, Colspan = 1, PaddingTop = 5, PaddingBottom = 5, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        cell.HorizontalAlignment = Element.ALIGN_CENTER;
                        table1.AddCell(cell);

                        cell = new PdfPCell(new Phrase(" ")) { NoWrap = false, Colspan = 1, Padding = 5, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        table1.AddCell(cell);

                        cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("Receiver"), langA._Cells.bluFont)) { NoWrap = false, Colspan = 1, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        cell.Padding = 5;
                        cell.HorizontalAlignment = Element.ALIGN_CENTER;
                        table1.AddCell(cell);

                        cell = new PdfPCell(new Phrase("......................", langA._Cells.font)) { NoWrap = false, Colspan = 1, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        cell.HorizontalAlignment = Element.ALIGN_CENTER;
                        table1.AddCell(cell);

                        cell = new PdfPCell(new Phrase(" ")) { NoWrap = false, Colspan = 1, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        table1.AddCell(cell);

                        cell = new PdfPCell(new Phrase("......................", langA._Cells.font)) { NoWrap = false, Colspan = 1, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        cell.HorizontalAlignment = Element.ALIGN_CENTER;
                        table1.AddCell(cell);

                        // This branch adds two spacer rows before the note table, where the
                        // right-to-left branch adds one.
                        cell = new PdfPCell(new Phrase("")) { Colspan = 3, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        cell.Padding = 10;
                        table1.AddCell(cell);

                        cell = new PdfPCell(new Phrase("")) { Colspan = 3, RunDirection = _Direction };
                        cell.Border = Rectangle.NO_BORDER;
                        cell.Padding = 10;
                        table1.AddCell(cell);

                        // The Note label comes first in the narrow left column, then the note text
                        // over two columns.
                        cell = new PdfPCell(new Phrase(MainActivity._resourceContainer.GetString("Note"), langA._Cells.whiteFont)) { NoWrap = false, RunDirection = _Direction, Colspan = 1, Padding = 5, VerticalAlignment = iTextSharp.text.Element.ALIGN_CENTER };
                        cell.Border = Rectangle.NO_BORDER;
                        cell.BackgroundColor = langA._Cells.myColor3;
                        table2.AddCell(cell);
                        cell = new PdfPCell(new Phrase(voucher.Note, langA._Cells.whiteFont)) { NoWrap = false, RunDirection = _Direction, Colspan = 2, Padding = 5, VerticalAlignment = iTextSharp.text.Element.ALIGN_CENTER };
                        cell.Border = Rectangle.NO_BORDER;
                        cell.BackgroundColor = langA._Cells.myColor3;
                        table2.AddCell(cell);
                    }
                    // The footer handler is attached before the tables are added; table2 is added
                    // after table1, so the note bar prints below the voucher body.
                    writer.PageEvent = new Footer();
                    document.Add(table1);
                    document.Add(table2);
                    document.Close();
                    writer.Close();


                    // When sharing, App.IsSharing is set before saving, and the path returned by
                    // GetPath goes to DoShare with the message Voucher. DoShare places the file
                    // under SmartAcc and picks the MIME type from its extension; an empty or null
                    // path skips sharing. Without sharing the PDF is only saved.
                    if (IsSharing)
                    {
                        App.IsSharing = true;
                        string sPath = new GetAppPath().GetPath(ms, null);
                        if (!string.IsNullOrEmpty(sPath))
                        {
                            // The title SmartAccountant is not SmartApp, so DoShare opens the
                            // chooser rather than the single-package route.
                            DoShare("SmartAccountant", "Voucher", sPath);
                        }
                    }
                    else
                    {
                        // Save-only path: GetPath receives null as the file name and its result is
                        // not used.
                        GetAppPath File = new GetAppPath();
                        File.GetPath(ms, null);
                    }
                }
                catch (Exception ex)
                {
                    // The sharing flag is cleared when building or saving fails, so it does not
                    // stay set after an error.
                    App.IsSharing = false;
                    Xamarin.Forms.Application.Current.MainPage.DisplayAlert(MainActivity._resourceContainer.GetString("error"), ex.Message, MainActivity._resourceContainer.GetString("ok"));
                }
            }
        }
    }
}
