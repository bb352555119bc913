// Stand-in for Android.Content.Intent: what to start (an activity or receiver type, or an
// action with data, type and extras). Its ToString is the readable description the stand-in
// device shows.
using System;
using System.Collections.Generic;

namespace Android.Content
{
    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionCreateDocument = "android.intent.action.CREATE_DOCUMENT";
        public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        private const string ActionChooser = "android.intent.action.CHOOSER";
        private const string ExtraIntent = "android.intent.extra.INTENT";

        private readonly List<string> _categories = new List<string>();

        private readonly List<KeyValuePair<string, object>> _extras = new List<KeyValuePair<string, object>>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        /// <summary>An intent for the activity or broadcast receiver of that type.</summary>
        public Intent(Context packageContext, Type type)
        {
            // packageContext is ignored, unlike Android, which takes the package name from it to
            // name the component; this stub keeps only the type.
            Component = type;
        }

        public Android.Net.Uri Data { get; set; }

        internal string Action { get; private set; }

        internal Type Component { get; }

        internal string MimeType { get; private set; }

        internal ActivityFlags Flags { get; private set; }

        internal string Package { get; private set; }

        public static Intent CreateChooser(Intent target, string title)
        {
            return new Intent(ActionChooser).PutExtraValue(ExtraIntent, target).PutExtra(ExtraTitle, title);
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            // Any type set before is kept, unlike Android's setData, which clears it;
            // SetDataAndType sets both at once.
            Data = data;
            return this;
        }

        public Intent SetType(string type)
        {
            // Any data set before is kept, unlike Android's setType, which clears it.
            MimeType = type;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            MimeType = type;
            return this;
        }

        /// <summary>Replaces the flags.</summary>
        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent AddCategory(string category)
        {
            if (!_categories.Contains(category))
            {
                _categories.Add(category);
            }
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            return PutExtraValue(name, value);
        }

        public Intent PutExtra(string name, Android.Net.Uri value)
        {
            return PutExtraValue(name, value);
        }

        internal string GetStringExtra(string name)
        {
            foreach (var extra in _extras)
            {
                if (extra.Key == name)
                {
                    return extra.Value as string;
                }
            }
            return null;
        }

        /// <summary>E.g. 'android.intent.action.VIEW data=content://… (file /…/a.pdf)
        /// type=application/pdf flags=GrantReadUriPermission, NewTask'.</summary>
        public override string ToString()
        {
            // The text differs from Android's Intent.toString, which has the form "Intent { act=…
            // dat=… }".
            if (Action == ActionChooser)
            {
                Intent target = null;
                foreach (var extra in _extras)
                {
                    target = target ?? extra.Value as Intent;
                }
                return "chooser \"" + GetStringExtra(ExtraTitle) + "\" for: " + target;
            }
            var parts = new List<string>();
            if (Component != null)
            {
                parts.Add("component=" + Component.FullName);
            }
            if (Action != null)
            {
                parts.Add(Action);
            }
            if (Data != null)
            {
                parts.Add("data=" + Describe(Data));
            }
            if (MimeType != null)
            {
                parts.Add("type=" + MimeType);
            }
            if (Package != null)
            {
                parts.Add("package=" + Package);
            }
            foreach (var category in _categories)
            {
                parts.Add("category=" + category);
            }
            if (Flags != 0)
            {
                parts.Add("flags=" + Flags);
            }
            foreach (var extra in _extras)
            {
                parts.Add(extra.Key + "=" + Describe(extra.Value));
            }
            return string.Join(" ", parts);
        }

        /// <summary>What a screen started for a result asks of the person.</summary>
        internal string DescribeScreen()
        {
            if (Action == ActionCreateDocument)
            {
                return "save as: " + GetStringExtra(ExtraTitle) + " (" + MimeType + ")";
            }
            if (Action == ActionOpenDocument)
            {
                return "open: a file (" + MimeType + ")";
            }
            return "result for: " + this;
        }

        private Intent PutExtraValue(string name, object value)
        {
            _extras.RemoveAll(e => e.Key == name);
            _extras.Add(new KeyValuePair<string, object>(name, value));
            return this;
        }

        private static string Describe(object value)
        {
            if (value is Android.Net.Uri uri)
            {
                var path = uri.LocalPath;
                return string.IsNullOrEmpty(path) ? uri.ToString() : uri + " (file " + path + ")";
            }
            if (value is string text)
            {
                return "\"" + text + "\"";
            }
            return "(" + value + ")";
        }
    }
}
