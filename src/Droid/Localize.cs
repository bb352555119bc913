/*
 * Android implementation of ILocalize, registered with the Xamarin.Forms dependency service. It
 * looks up strings through a resource container held statically on MainActivity. It picks the app
 * culture from the saved language setting and otherwise falls back to a default chosen by layout
 * direction.
 */
using System.Globalization;
using System.Resources;
using Android.Content;
using SmartAccount.Droid;
using Xamarin.Forms;
using SmartAccount.lang;
using Android.Content.Res;
using System.Text;
using Xamarin.Essentials;
[assembly: Dependency(typeof(Localize))]
namespace SmartAccount.Droid
{
    public class Localize : ILocalize
    {
        /// <summary>
        /// Reads the static container on MainActivity, so that container must be assigned before
        /// any lookup.
        /// </summary>
        public string GetString(string key) { return MainActivity._resourceContainer.GetString(key); }
        public CultureInfo GetCurrentCultureInfo()
        {
            CultureInfo locale;
            string language = string.Empty;
            try
            {
                // A null or empty setting gives "en-US" for left-to-right layout and "ar"
                // otherwise.
                if (string.IsNullOrEmpty(Setting.Settings.language))
                {
                    if (Device.FlowDirection == FlowDirection.LeftToRight)
                    {
                        language = "en-US";                        
                    }
                    else
                    {
                        language = "ar";                        
                    }
                }
                else
                {
                    language = Setting.Settings.language;
                }
                // An unrecognised culture name throws here and is handled by the catch below.
                locale = new CultureInfo(language);
            }
            catch
            {
                // A bad stored value gets the same direction-based default instead of an
                // exception.
                if (Device.FlowDirection == FlowDirection.LeftToRight)
                {
                    locale = new CultureInfo("en-US");                    
                }
                else
                {
                    locale = new CultureInfo("ar");
                }
            }
            return locale;
        }
    }
}
