// Stand-in for Spire.Xls (not served here): the style setters ExcelHelper uses (fill colour, font
// colour and underline, thin borders), each written into real NPOI cell styles and fonts.
using System;
using System.Drawing;
using NPOI.SS.UserModel;

namespace Spire.Xls
{
    public class CellStyle
    {
        private readonly CellRange _range;

        internal CellStyle(CellRange range)
        {
            _range = range;
        }

        public Color Color
        {
            set => _range.Restyle("fill:" + value.ToArgb(), s =>
            {
                s.FillPattern = FillPattern.SolidForeground;
                _range.Book.Paint(s, value);
            });
        }

        public CellFont Font => new CellFont(_range);

        public CellBorders Borders => new CellBorders(_range);
    }

    public class CellFont
    {
        private readonly CellRange _range;

        internal CellFont(CellRange range)
        {
            _range = range;
        }

        public Color Color
        {
            set => Change("color:" + value.ToArgb(), f => _range.Book.Paint(f, value));
        }

        public FontUnderlineType Underline
        {
            // Every underline value gives a single underline in this stub, unlike Spire.Xls, which
            // applies the underline type it is given.
            set => Change("underline:" + value, f => f.Underline = NPOI.SS.UserModel.FontUnderlineType.Single);
        }

        private void Change(string key, Action<IFont> change)
        {
            Workbook book = _range.Book;
            _range.Restyle("font-" + key, s => s.SetFont(book.DeriveFont(s.GetFont(book.Book), key, change)));
        }
    }

    public class CellBorders
    {
        private readonly CellRange _range;

        internal CellBorders(CellRange range)
        {
            _range = range;
        }

        public CellBorder this[BordersLineType edge] => new CellBorder(_range, edge);
    }

    // One outer edge of the range: only the cells along that edge get the line.
    public class CellBorder
    {
        private readonly CellRange _range;
        private readonly BordersLineType _edge;

        internal CellBorder(CellRange range, BordersLineType edge)
        {
            _range = range;
            _edge = edge;
        }

        public LineStyleType LineStyle
        {
            // Every line style value draws a thin border in this stub, unlike Spire.Xls, which
            // draws the line style it is given.
            set
            {
                switch (_edge)
                {
                    case BordersLineType.EdgeLeft:
                        _range.Restyle("left:" + value, s => s.BorderLeft = BorderStyle.Thin, c => c.ColumnIndex == _range.FirstColumn);
                        break;
                    case BordersLineType.EdgeRight:
                        _range.Restyle("right:" + value, s => s.BorderRight = BorderStyle.Thin, c => c.ColumnIndex == _range.LastColumn);
                        break;
                    case BordersLineType.EdgeTop:
                        _range.Restyle("top:" + value, s => s.BorderTop = BorderStyle.Thin, c => c.RowIndex == _range.FirstRow);
                        break;
                    default:
                        _range.Restyle("bottom:" + value, s => s.BorderBottom = BorderStyle.Thin, c => c.RowIndex == _range.LastRow);
                        break;
                }
            }
        }
    }
}
