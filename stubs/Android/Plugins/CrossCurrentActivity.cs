// Stand-in for Plugin.CurrentActivity: keeps the activity the app says is current.
using Android.App;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityHolder();
    }

    public interface ICurrentActivity
    {
        Activity Activity { get; set; }

        void Init(Activity activity, Bundle bundle);
    }

    internal sealed class CurrentActivityHolder : ICurrentActivity
    {
        public Activity Activity { get; set; }

        public void Init(Activity activity, Bundle bundle)
        {
            // This stub only stores the activity, unlike the plugin, which also registers
            // lifecycle callbacks so that Activity follows later activities.
            Activity = activity;
        }
    }
}
