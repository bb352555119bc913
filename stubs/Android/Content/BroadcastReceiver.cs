// Stand-in for Android.Content.BroadcastReceiver and its manifest attribute: the stand-in device
// creates the receiver when it delivers an alarm (StandIn.Alarm.Deliver) and calls OnReceive.
using System;

namespace Android.Content
{
    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }

        public bool Exported { get; set; }

        public bool DirectBootAware { get; set; }
    }
}
