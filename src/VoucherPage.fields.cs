using Xamarin.Forms;

namespace SmartAccount
{
    /// <summary>
    /// The controls that InitializeComponent builds.
    /// </summary>
    public partial class VoucherPage
    {
        Image Reminder;
        Entry CustName;
        Editor _Note;
        ListView _ListDetail;
    }
}
