/*
 * Extends the shared Autofac bootstrapper and registers the Android module after the base
 * registrations, so Android mappings take precedence when they overlap.
 */
using Autofac;
using LMS.Bootstrapping;

[assembly: Xamarin.Forms.Dependency(typeof(LMS.Droid.Bootstrapping.Bootstrapper))]

namespace LMS.Droid.Bootstrapping
{
    public class Bootstrapper : AutofacBootstrapper
    {
        protected override void ConfigureContainer(ContainerBuilder builder)
        {
            base.ConfigureContainer(builder);
            builder.RegisterModule<AndroidModule>();
        }
    }
}
