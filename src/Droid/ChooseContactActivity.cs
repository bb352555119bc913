using System.Linq;
using Android.App;
using Android.OS;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SmartAccount.Droid
{
    /// <summary>
    /// Picks a contact from the device and hands its phone number to the open AddAccount page
    /// through the "num_select" message.
    /// </summary>
    [Activity(Theme = "@style/MainTheme", NoHistory = true)]
    public class ChooseContactActivity : Activity
    {
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {
                var contact = await Contacts.PickContactAsync();
                var number = contact?.Phones.FirstOrDefault()?.PhoneNumber;
                var page = PopupNavigation.Instance.PopupStack.OfType<AddAccount>().LastOrDefault();
                if (number != null && page != null)
                {
                    MessagingCenter.Send(page, "num_select", new string(number.Where(char.IsDigit).ToArray()));
                }
            }
            catch
            {
            }
            Finish();
        }
    }
}
