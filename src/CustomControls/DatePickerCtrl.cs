/*
 * Date picker subclass that adds a string Placeholder property and a static bindable-property
 * descriptor registered under the same name.
 */
using Xamarin.Forms;

namespace SmartAccount.CustomControls
{
    public class DatePickerCtrl : DatePicker
    {
        public static readonly BindableProperty EnterTextProperty = BindableProperty.Create("Placeholder", typeof(string), typeof(DatePickerCtrl), null);
        public string Placeholder
        {
            get;
            set;
        }
        public DatePickerCtrl():base()
        {
        }
    }
}
