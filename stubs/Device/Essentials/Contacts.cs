// Stand-in for Xamarin.Essentials.Contacts: the device's contact picker. The person answers it
// with a contact card (.vcf); its phone numbers are read from the card.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using StandIn;

namespace Xamarin.Essentials
{
    public static class Contacts
    {
        public static Task<Contact> PickContactAsync()
        {
            var picked = new TaskCompletionSource<Contact>();
            DeviceHub.RequestFile("contact picker", path =>
            {
                if (path == null || !File.Exists(path))
                {
                    picked.TrySetResult(null);
                    return;
                }
                var lines = File.ReadAllLines(path);
                var phones = lines.Where(l => l.StartsWith("TEL")).Select(l => new ContactPhone(l.Substring(l.IndexOf(':') + 1).Trim())).ToList();
                picked.TrySetResult(new Contact { Phones = phones });
            });
            return picked.Task;
        }
    }

    /// <summary>
    /// This stub's Contact carries only phone numbers; the Essentials Contact also has names and
    /// email addresses.
    /// </summary>
    public class Contact
    {
        public List<ContactPhone> Phones { get; set; } = new List<ContactPhone>();
    }

    public class ContactPhone
    {
        public ContactPhone(string phoneNumber)
        {
            PhoneNumber = phoneNumber;
        }

        public string PhoneNumber { get; set; }
    }
}
