// Stand-in for Spire.Xls (not served here): Workbook and its sheet list over an NPOI workbook.
// A new workbook is an .xlsx with three sheets; LoadFromFile reads .xls or .xlsx (told apart
// by content); SaveToFile writes .xlsx.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Spire.Xls
{
    public class Workbook : IDisposable
    {
        private readonly Dictionary<(int, string), ICellStyle> _styles = new Dictionary<(int, string), ICellStyle>();
        private readonly Dictionary<(int, string), IFont> _fonts = new Dictionary<(int, string), IFont>();

        public Workbook()
        {
            Book = new XSSFWorkbook();
            for (int i = 1; i <= 3; i++)
            {
                Book.CreateSheet("Sheet" + i);
            }
            Book.SetActiveSheet(0);
            Book.GetSheetAt(0).IsSelected = true;
        }

        internal IWorkbook Book { get; private set; }

        // Bumped whenever a cell or sheet is added or removed, so sheets can cache their used range.
        internal int Version { get; set; }

        internal DataFormatter Formatter { get; } = new DataFormatter(CultureInfo.InvariantCulture);

        public string DefaultFontName
        {
            get => Book.GetFontAt(0).FontName;
            set
            {
                IFont font = Book.GetFontAt(0);
                font.FontName = value;
                if (font is XSSFFont xFont)
                {
                    xFont.SetScheme(FontScheme.NONE);   // else Excel shows the theme's font instead
                }
            }
        }

        public WorksheetsCollection Worksheets => new WorksheetsCollection(this);

        public void LoadFromFile(string fileName)
        {
            IWorkbook loaded;
            using (var stream = new MemoryStream(File.ReadAllBytes(fileName)))
            {
                loaded = WorkbookFactory.Create(stream);
            }
            Book.Close();
            Book = loaded;
            _styles.Clear();
            _fonts.Clear();
            Version++;
        }

        /// <summary>
        /// Unlike Spire.Xls, which writes the format named by the version argument and converts a
        /// workbook loaded from .xls, this stub ignores the argument, always writes .xlsx, and
        /// throws NotSupportedException for any workbook it did not create itself.
        /// </summary>
        public void SaveToFile(string fileName, ExcelVersion version)
        {
            if (!(Book is XSSFWorkbook))
            {
                throw new NotSupportedException("The Spire.Xls stand-in saves as .xlsx only the workbooks it created.");
            }
            using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                Book.Write(stream, true);
            }
        }

        public void Dispose()
        {
            Book.Close();
        }

        // A copy of style `from` with one change, shared by every cell that gets the same change.
        internal ICellStyle DeriveStyle(ICellStyle from, string key, Action<ICellStyle> change)
        {
            if (!_styles.TryGetValue((from.Index, key), out ICellStyle style))
            {
                style = Book.CreateCellStyle();
                style.CloneStyleFrom(from);
                change(style);
                _styles[(from.Index, key)] = style;
            }
            return style;
        }

        internal IFont DeriveFont(IFont from, string key, Action<IFont> change)
        {
            if (!_fonts.TryGetValue((from.Index, key), out IFont font))
            {
                font = Book.CreateFont();
                font.FontName = from.FontName;
                font.FontHeight = from.FontHeight;
                font.IsBold = from.IsBold;
                font.IsItalic = from.IsItalic;
                font.IsStrikeout = from.IsStrikeout;
                font.Underline = from.Underline;
                font.TypeOffset = from.TypeOffset;
                font.Color = from.Color;
                if (from is XSSFFont xFrom && xFrom.GetXSSFColor() is XSSFColor color && color.IsRGB)
                {
                    ((XSSFFont)font).SetColor(color);
                    ((XSSFFont)font).GetXSSFColor().SetRgb(color.ARGB);   // SetColor keeps only RGB
                }
                change(font);
                _fonts[(from.Index, key)] = font;
            }
            return font;
        }

        internal void Paint(ICellStyle style, Color color)
        {
            if (style is XSSFCellStyle xStyle)
            {
                xStyle.SetFillForegroundColor(new XSSFColor(new byte[] { 255, color.R, color.G, color.B }));
            }
            else
            {
                style.FillForegroundColor = Palette(color);
            }
        }

        internal void Paint(IFont font, Color color)
        {
            if (font is XSSFFont xFont)
            {
                var argb = new byte[] { 255, color.R, color.G, color.B };
                xFont.SetColor(new XSSFColor(argb));
                xFont.GetXSSFColor().SetRgb(argb);   // SetColor keeps only RGB; Excel expects ARGB
            }
            else
            {
                font.Color = Palette(color);
            }
        }

        // An .xls has a 56-colour palette: take the nearest.
        private short Palette(Color color) =>
            ((HSSFWorkbook)Book).GetCustomPalette().FindSimilarColor(color.R, color.G, color.B).Indexed;
    }

    public class WorksheetsCollection
    {
        private readonly Workbook _book;

        internal WorksheetsCollection(Workbook book)
        {
            _book = book;
        }

        public int Count => _book.Book.NumberOfSheets;

        public Worksheet this[int index] => new Worksheet(_book, _book.Book.GetSheetAt(index));
    }
}
