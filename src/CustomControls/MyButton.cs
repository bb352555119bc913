/*
 * Button subclass that adds no behaviour beyond the base constructor.
 */
using Xamarin.Forms;

namespace SmartAccount.CustomControls
{
    public class MyButton : Button
    {
        public MyButton() : base()
        {
        }
    }
}
