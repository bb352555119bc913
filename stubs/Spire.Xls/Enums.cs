// Stand-in for Spire.Xls (not served here): the enum values ExcelHelper uses.
namespace Spire.Xls
{
    public enum ExcelVersion
    {
        Version2013
    }

    public enum HorizontalAlignType
    {
        Center
    }

    public enum BordersLineType
    {
        EdgeLeft,
        EdgeRight,
        EdgeTop,
        EdgeBottom
    }

    public enum LineStyleType
    {
        Thin
    }

    public enum FontUnderlineType
    {
        Single
    }
}
