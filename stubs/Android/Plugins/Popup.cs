// Stand-in for Rg.Plugins.Popup.Popup, the Android part of Rg.Plugins.Popup (the popup stack is
// in stubs/Rg.Plugins.Popup): Back closes the top popup if there is one.
using System;
using Android.App;
using Android.OS;
using Rg.Plugins.Popup.Services;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static void Init(Activity activity, Bundle bundle)
        {
        }

        /// <summary>With a popup open, pops it and returns true; otherwise calls the handler
        /// (the activity's own Back) and returns false.</summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                PopupNavigation.Instance.PopAsync();
                return true;
            }
            backPressedHandler?.Invoke();
            return false;
        }
    }
}
