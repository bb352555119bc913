// Stand-in for Android.App.AlarmManager: a repeating alarm is a StandIn.Alarm in
// DeviceHub.Alarms (one per request code; setting it again replaces it). The stand-in device
// delivers it: the broadcast receiver named by the intent is created and its OnReceive called.
using System;
using Android.Content;
using StandIn;

namespace Android.App
{
    public class AlarmManager
    {
        public const long IntervalDay = 86400000L;

        public void SetInexactRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
        {
            var receiver = operation.Intent.Component;
            var at = DateTimeOffset.FromUnixTimeMilliseconds(triggerAtMillis).ToLocalTime();
            var alarm = new Alarm
            {
                RequestCode = operation.RequestCode,
                TriggerAtMillis = triggerAtMillis,
                IntervalMillis = intervalMillis,
                Describe = "broadcast to " + (receiver?.Name ?? "?") + " (request " + operation.RequestCode + ") from "
                    + at.ToString("yyyy-MM-dd HH:mm") + " every " + TimeSpan.FromMilliseconds(intervalMillis),
                Deliver = () =>
                {
                    var instance = (BroadcastReceiver)Activator.CreateInstance(receiver);
                    instance.OnReceive(operation.Context, operation.Intent);
                }
            };
            lock (DeviceHub.Alarms)
            {
                DeviceHub.Alarms.RemoveAll(a => a.RequestCode == operation.RequestCode);
                DeviceHub.Alarms.Add(alarm);
            }
        }
    }

    public enum AlarmType
    {
        RtcWakeup = 0
    }
}
