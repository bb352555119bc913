using System.Threading.Tasks;

namespace SmartAccount
{
    /// <summary>
    /// Shares a text or a file through the platform's share screen.
    /// </summary>
    public interface IShare
    {
        Task Show(string title, string message, string fileName);
    }
}
