// Resource ids of the Android project's resources (Resources/), as the Android build generates
// them in Resource.designer.cs.

namespace LMS.Droid
{
    public partial class Resource
    {
        public partial class Layout
        {
            // aapt resource value: 0x7F030000
            public const int Tabbar = 2130903040;

            // aapt resource value: 0x7F030001
            public const int Toolbar = 2130903041;
        }

        public partial class Style
        {
            // aapt resource value: 0x7F0A0000
            public const int MyTheme = 2131361792;
        }
    }
}
