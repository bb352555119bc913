// Stand-in for Android.OS.PowerManager: the app is not exempted from battery optimisation (so it
// asks on each start, as on a new phone); wake locks only track whether they are held.
namespace Android.OS
{
    public class PowerManager
    {
        public bool IsIgnoringBatteryOptimizations(string packageName)
        {
            return false;
        }

        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag)
        {
            return new WakeLock();
        }

        public class WakeLock
        {
            public bool IsHeld { get; private set; }

            public void Acquire()
            {
                IsHeld = true;
            }

            public void Release()
            {
                IsHeld = false;
            }
        }
    }

    public enum WakeLockFlags
    {
        Partial = 1
    }
}
