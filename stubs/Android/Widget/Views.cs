// Stand-in for the Android.Widget views the app's (unregistered) renderers use: Button and
// EditText, plain holders of what is set on them.
using Android.Content;
using Android.Text.Method;

namespace Android.Widget
{
    public class Button
    {
        public Button(Context context)
        {
        }

        internal bool AllCaps { get; private set; } = true;

        public void SetAllCaps(bool allCaps)
        {
            AllCaps = allCaps;
        }
    }

    public class EditText
    {
        public IKeyListener KeyListener { get; set; }
    }
}
