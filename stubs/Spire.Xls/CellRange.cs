// Stand-in for Spire.Xls (not served here): a rectangle of cells on an NPOI sheet. Reads take the
// top-left cell and give what a spreadsheet shows; writes and styles go to every cell of the
// rectangle. Rows are kept 0-based inside; the public indexers are 1-based and absolute.
using System;
using System.Collections.Generic;
using System.Globalization;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Spire.Xls
{
    public class CellRange
    {
        // Dates typed as text are read only in these year-first forms, which cannot be misread.
        private static readonly string[] TextDates = { "yyyy/M/d", "yyyy-M-d", "yyyy.M.d" };

        private readonly Worksheet _sheet;
        private int _r1, _c1, _r2, _c2;
        private bool _unmeasured;
        private CellRange[] _rows, _columns;
        private List<CellRange> _cells;

        internal CellRange(Worksheet sheet, int r1, int c1, int r2, int c2)
        {
            _sheet = sheet;
            _r1 = r1;
            _c1 = c1;
            _r2 = r2;
            _c2 = c2;
        }

        // The sheet's used range, measured on first use.
        internal CellRange(Worksheet sheet)
        {
            _sheet = sheet;
            _unmeasured = true;
        }

        public CellRange this[int row, int column] => new CellRange(_sheet, row - 1, column - 1, row - 1, column - 1);

        public CellRange this[int row, int column, int lastRow, int lastColumn] =>
            new CellRange(_sheet, row - 1, column - 1, lastRow - 1, lastColumn - 1);

        public CellRange[] Rows
        {
            get
            {
                if (_rows == null)
                {
                    Measure();
                    _rows = new CellRange[Math.Max(0, _r2 - _r1 + 1)];
                    for (int i = 0; i < _rows.Length; i++)
                    {
                        _rows[i] = new CellRange(_sheet, _r1 + i, _c1, _r1 + i, _c2);
                    }
                }
                return _rows;
            }
        }

        public CellRange[] Columns
        {
            get
            {
                if (_columns == null)
                {
                    Measure();
                    _columns = new CellRange[Math.Max(0, _c2 - _c1 + 1)];
                    for (int i = 0; i < _columns.Length; i++)
                    {
                        _columns[i] = new CellRange(_sheet, _r1, _c1 + i, _r2, _c1 + i);
                    }
                }
                return _columns;
            }
        }

        public IList<CellRange> CellList
        {
            get
            {
                if (_cells == null)
                {
                    Measure();
                    _cells = new List<CellRange>();
                    for (int r = _r1; r <= _r2; r++)
                    {
                        for (int c = _c1; c <= _c2; c++)
                        {
                            _cells.Add(new CellRange(_sheet, r, c, r, c));
                        }
                    }
                }
                return _cells;
            }
        }

        // A number as its plain digits, a date as the sheet shows it, text as it is; "" when empty.
        public string Value
        {
            get
            {
                ICell cell = Peek();
                return cell != null && Kind(cell) == CellType.Numeric && !DateUtil.IsCellDateFormatted(cell)
                    ? Digits(cell.NumericCellValue)
                    : Shown(cell);
            }
        }

        // The date of a date-formatted number, or of text in a year-first form; MinValue otherwise.
        public DateTime DateTimeValue
        {
            get
            {
                ICell cell = Peek();
                if (cell == null)
                {
                    return DateTime.MinValue;
                }
                if (Kind(cell) == CellType.Numeric && DateUtil.IsCellDateFormatted(cell))
                {
                    return cell.DateCellValue ?? DateTime.MinValue;
                }
                if (Kind(cell) == CellType.String
                    && DateTime.TryParseExact(cell.StringCellValue.Trim(), TextDates, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                {
                    return date;
                }
                return DateTime.MinValue;
            }
        }

        // The value with its number format applied, as the sheet shows it.
        public string NumberText => Shown(Peek());

        public string Text
        {
            get => Shown(Peek());
            set
            {
                foreach (ICell cell in Cells())
                {
                    cell.SetCellValue(value);
                }
            }
        }

        /// <summary>
        /// Value2 can only be set in this stub, unlike Spire.Xls, where it can also be read.
        /// </summary>
        public object Value2
        {
            set
            {
                TypeCode code = value == null ? TypeCode.Empty : Type.GetTypeCode(value.GetType());
                foreach (ICell cell in Cells())
                {
                    if (value == null)
                    {
                        cell.SetBlank();
                    }
                    else if (value is string text)
                    {
                        cell.SetCellValue(text);
                    }
                    else if (value is bool flag)
                    {
                        cell.SetCellValue(flag);
                    }
                    else if (value is DateTime date)
                    {
                        cell.SetCellValue(date);
                        if (!DateUtil.IsCellDateFormatted(cell))
                        {
                            cell.CellStyle = _sheet.Book.DeriveStyle(cell.CellStyle, "format:14", s => s.DataFormat = 14);
                        }
                    }
                    else if (code >= TypeCode.SByte && code <= TypeCode.Decimal)
                    {
                        cell.SetCellValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        cell.SetCellValue(Convert.ToString(value, CultureInfo.InvariantCulture));
                    }
                }
            }
        }

        public string NumberFormat
        {
            set => Restyle("format:" + value, s => s.DataFormat = _sheet.Book.Book.CreateDataFormat().GetFormat(value));
        }

        public HorizontalAlignType HorizontalAlignment
        {
            // Every alignment value gives centred cells in this stub, unlike Spire.Xls, which
            // applies the alignment it is given.
            set => Restyle("align:" + value, s => s.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center);
        }

        public CellStyle Style => new CellStyle(this);

        public void ConvertToNumber()
        {
            foreach (ICell cell in Cells())
            {
                if (cell.CellType == CellType.String
                    && double.TryParse(cell.StringCellValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double number))
                {
                    cell.SetCellValue(number);
                }
            }
        }

        public void Merge()
        {
            Measure();
            if (_r2 > _r1 || _c2 > _c1)
            {
                _sheet.Sheet.AddMergedRegion(new CellRangeAddress(_r1, _r2, _c1, _c2));
            }
        }

        /// <summary>
        /// This stub only resets each existing row to the sheet's default height, unlike Spire.Xls,
        /// which fits each row's height to its content.
        /// </summary>
        public void AutoFitRows()
        {
            Measure();
            for (int r = _r1; r <= _r2; r++)
            {
                IRow row = _sheet.Sheet.GetRow(r);
                if (row != null)
                {
                    row.Height = -1;
                }
            }
        }

        // Gives each chosen cell a copy of its style with one change (shared per workbook).
        internal void Restyle(string key, Action<ICellStyle> change, Func<ICell, bool> where = null)
        {
            foreach (ICell cell in Cells())
            {
                if (where == null || where(cell))
                {
                    cell.CellStyle = _sheet.Book.DeriveStyle(cell.CellStyle, key, change);
                }
            }
        }

        internal Workbook Book => _sheet.Book;

        internal int FirstRow => _r1;

        internal int LastRow => _r2;

        internal int FirstColumn => _c1;

        internal int LastColumn => _c2;

        private void Measure()
        {
            if (_unmeasured)
            {
                (_r1, _c1, _r2, _c2) = _sheet.MeasureUsed();
                _unmeasured = false;
            }
        }

        private ICell Peek()
        {
            Measure();
            return _r2 < _r1 || _c2 < _c1 ? null : _sheet.Sheet.GetRow(_r1)?.GetCell(_c1);
        }

        private IEnumerable<ICell> Cells()
        {
            Measure();
            for (int r = _r1; r <= _r2; r++)
            {
                IRow row = _sheet.Sheet.GetRow(r);
                if (row == null)
                {
                    row = _sheet.Sheet.CreateRow(r);
                    _sheet.Book.Version++;
                }
                for (int c = _c1; c <= _c2; c++)
                {
                    ICell cell = row.GetCell(c);
                    if (cell == null)
                    {
                        cell = row.CreateCell(c);
                        _sheet.Book.Version++;
                    }
                    yield return cell;
                }
            }
        }

        private static CellType Kind(ICell cell) => cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;

        // Plain digits, no exponent, to the 15 significant digits a spreadsheet keeps.
        private static string Digits(double number) => Math.Abs(number) < 7.9e28
            ? ((decimal)number).ToString(CultureInfo.InvariantCulture)
            : number.ToString("R", CultureInfo.InvariantCulture);

        private string Shown(ICell cell)
        {
            if (cell == null)
            {
                return "";
            }
            switch (Kind(cell))
            {
                case CellType.Numeric:
                    // General shows the number in full, as in a column wide enough for it.
                    string format = cell.CellStyle.GetDataFormatString() ?? "General";
                    return format == "General"
                        ? Digits(cell.NumericCellValue)
                        : _sheet.Book.Formatter.FormatRawCellContents(cell.NumericCellValue, cell.CellStyle.DataFormat, format);
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Boolean:
                    return cell.BooleanCellValue ? "TRUE" : "FALSE";
                case CellType.Error:
                    return FormulaError.ForInt(cell.ErrorCellValue).String;
                default:
                    return "";
            }
        }
    }
}
