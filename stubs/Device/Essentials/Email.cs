// Stand-in for Xamarin.Essentials.Email: the composed mail is the stand-in device's "email"
// line (recipients, subject, body); nothing is sent.
using System.Collections.Generic;
using System.Threading.Tasks;
using StandIn;

namespace Xamarin.Essentials
{
    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            var to = message.To == null ? string.Empty : string.Join(", ", message.To);
            DeviceHub.Show("email", "to " + to + ": " + message.Subject + ": " + message.Body);
            return Task.CompletedTask;
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; }
    }
}
