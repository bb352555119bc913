// Stand-in for Spire.Xls (not served here): a worksheet over an NPOI sheet. Range and
// AllocatedRange are the used range (every cell present in the sheet, blank but styled ones too);
// their indexers address cells absolutely, 1-based.
using System;
using NPOI.SS.UserModel;

namespace Spire.Xls
{
    public class Worksheet
    {
        private CellRange _used;
        private int _usedVersion;

        internal Worksheet(Workbook book, ISheet sheet)
        {
            Book = book;
            Sheet = sheet;
        }

        internal Workbook Book { get; }

        internal ISheet Sheet { get; }

        public bool IsRightToLeft
        {
            get => Sheet.IsRightToLeft;
            set => Sheet.IsRightToLeft = value;
        }

        public string Name
        {
            get => Sheet.SheetName;
            set => Book.Book.SetSheetName(Book.Book.GetSheetIndex(Sheet), value);
        }

        public CellRange Range => UsedRange();

        public CellRange AllocatedRange => UsedRange();

        public void Remove()
        {
            IWorkbook book = Book.Book;
            book.RemoveSheetAt(book.GetSheetIndex(Sheet));
            if (book.NumberOfSheets > 0 && book.ActiveSheetIndex >= book.NumberOfSheets)
            {
                book.SetActiveSheet(0);
            }
            Book.Version++;
        }

        public void AutoFitColumn(int column)
        {
            try
            {
                Sheet.AutoSizeColumn(column - 1);
            }
            catch (SixLabors.Fonts.FontException)
            {
                // No font to measure with (a machine without fonts): fit the longest text shown,
                // skipping merged cells as AutoSizeColumn does.
                int widest = 0;
                for (int r = Sheet.FirstRowNum; r <= Sheet.LastRowNum; r++)
                {
                    if (!IsMerged(r, column - 1))
                    {
                        widest = Math.Max(widest, new CellRange(this, r, column - 1, r, column - 1).Text.Length);
                    }
                }
                if (widest > 0)
                {
                    Sheet.SetColumnWidth(column - 1, Math.Min(255, widest + 2) * 256);
                }
            }
        }

        private bool IsMerged(int row, int column)
        {
            for (int i = 0; i < Sheet.NumMergedRegions; i++)
            {
                if (Sheet.GetMergedRegion(i).IsInRange(row, column))
                {
                    return true;
                }
            }
            return false;
        }

        // The used range is measured when first read, so indexing it while writing stays cheap.
        private CellRange UsedRange()
        {
            if (_used == null || _usedVersion != Book.Version)
            {
                _used = new CellRange(this);
                _usedVersion = Book.Version;
            }
            return _used;
        }

        internal (int, int, int, int) MeasureUsed()
        {
            int r1 = int.MaxValue, c1 = int.MaxValue, r2 = -1, c2 = -1;
            var rows = Sheet.GetRowEnumerator();
            while (rows.MoveNext())
            {
                var row = (IRow)rows.Current;
                if (row.FirstCellNum < 0)
                {
                    continue;
                }
                r1 = Math.Min(r1, row.RowNum);
                r2 = Math.Max(r2, row.RowNum);
                c1 = Math.Min(c1, row.FirstCellNum);
                c2 = Math.Max(c2, row.LastCellNum - 1);
            }
            return r2 < 0 ? (0, 0, -1, -1) : (r1, c1, r2, c2);
        }
    }
}
