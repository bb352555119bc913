namespace SmartAccount.Services
{
    /// <summary>
    /// Kinds of workbook ExcelHelper writes.
    /// </summary>
    public enum ExcelReport
    {
        Account,
        Detail
    }
}
