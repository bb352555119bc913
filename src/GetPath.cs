using System.IO;
using System.Threading.Tasks;

namespace SmartAccount
{
    /// <summary>
    /// Platform file and contact services: saves report streams, opens workbooks, picks contacts.
    /// </summary>
    public interface GetPath
    {
        Task<string> ChooseContact();
        void GetContact();
        void DisplayExcel(string externalPath);
        string GetPath(MemoryStream stream, string filename = null);
        string getversionNo();
    }
}
