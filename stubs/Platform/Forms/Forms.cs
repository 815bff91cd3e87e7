/*
 * Part of the plain Android stand-in (see README): Xamarin.Forms' Android start-up. Init installs
 * the headless platform services (runtime platform Android, main thread = MainLooper), the device
 * info, the system resources provider, and registers the renderers and the dependencies that loaded
 * assemblies declare (dependencies again on each start: the app may start more than once in a process).
 */
using System.Linq;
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
            var register = typeof(DependencyService).GetMethods().Single(m => m.Name == nameof(DependencyService.Register) && m.GetGenericArguments().Length == 1);
            foreach (var dependency in Device.GetAssemblies().SelectMany(a => a.GetCustomAttributesData()).Where(a => a.AttributeType == typeof(DependencyAttribute)))
            {
                register.MakeGenericMethod((System.Type)dependency.ConstructorArguments[0].Value).Invoke(null, null);
            }
            IsInitialized = true;
        }
    }
}
