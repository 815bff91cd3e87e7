/*
 * Part of the plain Android stand-in (see README): Xamarin.Forms' Android start-up. Init installs
 * the headless platform services (runtime platform Android, main thread = MainLooper), the device
 * info, the system resources provider, and registers the renderers that loaded assemblies export.
 */
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new Xamarin.Forms.Platform.Android.AndroidPlatformServices();
            Device.Info = new Xamarin.Forms.Platform.Android.AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, Xamarin.Forms.Platform.Android.ResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }
    }
}
