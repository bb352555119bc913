// Stand-in for the namespace Rg.Plugins.Popup.Extensions: the app imports it but calls nothing
// from it, so it only has to exist.
namespace Rg.Plugins.Popup.Extensions
{
    internal static class NamespaceMarker
    {
    }
}
