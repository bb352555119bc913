using Xamarin.Forms;

namespace SmartAccount.Behavior
{
    /// <summary>
    /// Keeps a layout inside the screen's safe area on platforms that implement the effect.
    /// </summary>
    public class SafeAreaInsetEffect : RoutingEffect
    {
        public SafeAreaInsetEffect() : base("SmartAccount.SafeAreaInsetEffect")
        {
        }
    }
}
