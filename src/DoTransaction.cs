using Xamarin.Forms;

namespace SmartAccount
{
    public partial class DoTransaction : ContentPage
    {
    }
}
