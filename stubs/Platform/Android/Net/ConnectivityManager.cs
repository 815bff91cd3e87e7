/*
 * Part of the plain Android stand-in (see README): the device's network connection. The launcher
 * switches it with SetActiveNetwork (the type name, such as "WIFI" or "MOBILE", or null for none),
 * which also sends the sticky connectivity broadcast, as Android does on each change. It starts
 * connected by Wi-Fi.
 */
using Android.Content;

namespace Android.Net
{
    public class ConnectivityManager : Java.Lang.Object
    {
        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

        private static volatile string _activeTypeName = "WIFI";

        public NetworkInfo ActiveNetworkInfo => _activeTypeName == null ? null : new NetworkInfo(_activeTypeName);

        internal static void Reset() => _activeTypeName = "WIFI";

        public static void SetActiveNetwork(string typeName)
        {
            _activeTypeName = typeName;
            Android.App.Application.Context.SendStickyBroadcast(new Intent(ConnectivityAction));
        }
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(string typeName)
        {
            TypeName = typeName;
        }

        public bool IsConnectedOrConnecting => true;

        public string TypeName { get; }
    }
}
