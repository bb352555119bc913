/*
 * Looks up localized strings from a ResourceManager in the culture that the platform ILocalize
 * service reports. The manager is static, so each new ResourceApp replaces it for all instances.
 */
using System.Resources;
using System.Globalization;

using SmartAccount;
using SmartAccount.lang;
using Xamarin.Forms;

namespace SmartAccount.lang
{

  	[Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
  
    public class ResourceApp :IResourceContainer 
    {
        private CultureInfo _cultureInfo;
        private static ResourceManager _resourceManager;

        public ResourceApp(ResourceManager manager)
        {
            // The culture is captured once here, so a later language change is not seen by this
            // instance.
            _cultureInfo = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
            _resourceManager = manager;
        }

        public string GetString(string key)
        {
           
              return _resourceManager.GetString(key, _cultureInfo);
  
        }

    }

}
