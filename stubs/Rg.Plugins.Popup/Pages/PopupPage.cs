// Stand-in for Rg.Plugins.Popup.Pages.PopupPage: a ContentPage shown over the current page by
// PopupNavigation; the app's popups only set Padding, Resources, FlowDirection and Content and
// override OnAppearing and OnDisappearing.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}
