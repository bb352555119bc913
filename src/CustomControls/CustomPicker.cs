/*
 * Picker subclass that adds nothing beyond calling the base constructor.
 */
using Xamarin.Forms;

namespace SmartAccount.CustomControls
{
    public class CustomPicker : Picker
    {
        public CustomPicker():base()
        {
        }
    }
}
