// Stand-in for the namespace Rg.Plugins.Popup.Animations: the app imports it but sets no
// animation, so it only has to exist.
namespace Rg.Plugins.Popup.Animations
{
    internal static class NamespaceMarker
    {
    }
}
