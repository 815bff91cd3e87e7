/*
 * Part of the plain Android stand-in (see README): Android namespaces that the Android project
 * imports but calls nothing from. Each holds the one class it is best known for, with no members.
 */
namespace Android.Locations
{
    public class LocationManager : Java.Lang.Object
    {
    }
}

namespace Android.Media
{
    public class AudioManager : Java.Lang.Object
    {
    }
}

namespace Android.Provider
{
    public class Settings : Java.Lang.Object
    {
    }
}

namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object
    {
    }
}
