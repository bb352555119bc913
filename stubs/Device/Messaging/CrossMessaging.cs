// Stand-in for Plugin.Messaging: the dialer and the SMS app of the stand-in device. A call is
// its "call" line, an SMS its "sms" line; nothing is dialled or sent.
using StandIn;

namespace Plugin.Messaging
{
    public static class CrossMessaging
    {
        public static IMessaging Current { get; } = new DeviceMessaging();
    }

    public interface IMessaging
    {
        IPhoneCallTask PhoneDialer { get; }

        ISmsTask SmsMessenger { get; }
    }

    public interface IPhoneCallTask
    {
        bool CanMakePhoneCall { get; }

        void MakePhoneCall(string number);
    }

    public interface ISmsTask
    {
        bool CanSendSms { get; }

        bool CanSendSmsInBackground { get; }

        void SendSms(string recipient, string message);

        void SendSmsInBackground(string recipient, string message);
    }

    internal sealed class DeviceMessaging : IMessaging, IPhoneCallTask, ISmsTask
    {
        public IPhoneCallTask PhoneDialer => this;

        public ISmsTask SmsMessenger => this;

        /// <summary>
        /// Fixed at true here, and so are the two SMS flags below, whatever the device; in
        /// Plugin.Messaging these capability flags depend on the platform and device.
        /// </summary>
        public bool CanMakePhoneCall => true;

        public bool CanSendSms => true;

        public bool CanSendSmsInBackground => true;

        public void MakePhoneCall(string number)
        {
            DeviceHub.Show("call", number);
        }

        public void SendSms(string recipient, string message)
        {
            DeviceHub.Show("sms", recipient + ": " + message);
        }

        public void SendSmsInBackground(string recipient, string message)
        {
            DeviceHub.Show("sms", recipient + " (in the background): " + message);
        }
    }
}
