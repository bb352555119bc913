/*
 * Looks up localized strings in a ResourceManager, using a culture chosen once when the container
 * is built. The culture comes from Settings.language when it is set. Otherwise, or when that name
 * cannot make a CultureInfo, the device's flow direction decides: left-to-right gives en-US and
 * right-to-left gives ar.
 */
using System.Resources;

namespace SmartAccount.Droid.langA
{
    using SmartAccount.Setting;
    using System.Globalization;
    using Xamarin.Forms;

    public class ResourceContainer
    {
        private CultureInfo _cultureInfo;
        /// <summary>
        /// Static, so each new container replaces the manager for every existing instance.
        /// </summary>
        private static ResourceManager _resourceManager;
        public ResourceContainer(ResourceManager manager)
        {
            // The culture is fixed here, so a later change to Settings.language reaches only
            // containers created afterwards.
            _cultureInfo = GetCurrentCultureInfo();

            _resourceManager = manager;
        }
        public CultureInfo GetCurrentCultureInfo()
        {
            
            CultureInfo cultureInfo;
            string lang = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(Settings.language))
                {
                    if (Device.FlowDirection == FlowDirection.LeftToRight)
                    {
                        lang = "en-US";// English (United States)
                    }
                    else
                        lang = "ar";// default language is arabic                 

                }
                else
                {
                    lang = Settings.language;
                }
                cultureInfo = new CultureInfo(lang);
            }
            catch
            {
                // Reached when the stored name is not a valid culture and the CultureInfo
                // constructor throws.
                if (Device.FlowDirection == FlowDirection.LeftToRight)
                {
                    cultureInfo = new CultureInfo("en-US");// English (United States)
                }
                else
                    cultureInfo = new CultureInfo("ar");// default language is arabic                 
                                                                                                
            }
            return cultureInfo;
        }


        public string GetString(string key)
        {
            return _resourceManager.GetString(key, _cultureInfo);
        }
    }
}
