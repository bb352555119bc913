/*
 * Entry subclass with no members beyond a constructor that calls the base.
 */
using Xamarin.Forms;

namespace SmartAccount.CustomControls
{
    public class MyEntery : Entry
    {
        public MyEntery() : base()
        {
        }
    }
}
