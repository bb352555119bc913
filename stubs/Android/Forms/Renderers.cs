// Stand-in for the Xamarin.Forms.Platform.Android renderers the app derives from (ButtonRenderer,
// EntryRenderer). The app registers none of its renderers, so the stand-in device never creates
// them; they only hold their native control.
using System;

namespace Xamarin.Forms.Platform.Android
{
    public abstract class ViewRenderer<TView, TNativeView>
        where TView : global::Xamarin.Forms.View
        where TNativeView : class
    {
        protected ViewRenderer(global::Android.Content.Context context)
        {
            Context = context;
        }

        public global::Android.Content.Context Context { get; }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }
    }

    public class ButtonRenderer : ViewRenderer<global::Xamarin.Forms.Button, global::Android.Widget.Button>
    {
        public ButtonRenderer(global::Android.Content.Context context)
            : base(context)
        {
        }
    }

    public class EntryRenderer : ViewRenderer<global::Xamarin.Forms.Entry, global::Android.Widget.EditText>
    {
        public EntryRenderer(global::Android.Content.Context context)
            : base(context)
        {
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs
        where TElement : global::Xamarin.Forms.Element
    {
    }
}
