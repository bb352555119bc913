#pragma warning disable 1591
// The ids of the Android resources in Resources/, as the build of an Android project keeps them.

namespace SmartAccount.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int icon1 = 0x7f020000;
        }

        public partial class Layout
        {
            public const int Tabbar = 0x7f030000;
            public const int Toolbar = 0x7f030001;
        }

        public partial class Mipmap
        {
            public const int icon1 = 0x7f040000;
        }

        public partial class Style
        {
            public const int MainTheme = 0x7f050000;
            public const int MyTheme_Splash = 0x7f050001;
        }
    }
}
