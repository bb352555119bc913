// Stand-in for the namespace Rg.Plugins.Popup.Events: the app imports it but handles no popup
// event, so it only has to exist.
namespace Rg.Plugins.Popup.Events
{
    internal static class NamespaceMarker
    {
    }
}
