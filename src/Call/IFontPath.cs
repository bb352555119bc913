using System.Collections.Generic;

namespace SmartAccount.Call
{
    /// <summary>
    /// Builds the PDF documents: account statement, detailed and total reports, vouchers.
    /// </summary>
    public interface IFontPath
    {
        void GetFontPath(List<object> trans, string filename = null);
        void DetailReport(List<object> trans);
        void TotalRep(List<object> trans);
        void Voucher(Models.Voucher voucher, bool IsSharing);
    }
}
