// Stand-in for Android.Widget.Toast: a toast is the stand-in device's "toast" line.
using Android.Content;
using StandIn;

namespace Android.Widget
{
    public class Toast
    {
        private readonly string _text;

        private Toast(string text)
        {
            _text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public void Show()
        {
            DeviceHub.Show("toast", _text);
        }
    }

    public enum ToastLength
    {
        Short = 0
    }
}
