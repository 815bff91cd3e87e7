/*
 * Autofac module that maps each shared service interface to its Android implementation. Every
 * registration uses SingleInstance, so the container builds each service on first resolution and
 * gives that same object to every consumer for the container's lifetime.
 */
using Autofac;
using LMS.Droid.Services;
using LMS.Helpers;
using LMS.Interfaces;

namespace LMS.Droid.Bootstrapping
{
    public class AndroidModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // If another registration for the same interface comes later, Autofac resolves that
            // later one by default.
            builder.RegisterType<FileServiceAndroid>().As<IFileService>().SingleInstance();
            builder.RegisterType<AuthenticationService>().As<IAuthenticationService>().SingleInstance();
            builder.RegisterType<ImageServiceAndroid>().As<IPlatformImageService>().SingleInstance();
            builder.RegisterType<Localize>().As<ILocalize>().SingleInstance();
            builder.RegisterType<SQLiteAndroid>().As<ISQLite>().SingleInstance();
            builder.RegisterType<KeyVaultStorage>().As<ISecureStorage>().SingleInstance();
            builder.RegisterType<EncryptService>().As<IEncryptService>().SingleInstance();
            builder.RegisterType<AppLifecycleService>().As<IAppLifecycleService>().SingleInstance();
            builder.RegisterType<Network>().As<INetwork>().SingleInstance();
            builder.RegisterType<CustomHttpClient>().As<ICustomHttpClient>().SingleInstance();
            builder.RegisterType<AnimationService>().As<IAnimationService>().SingleInstance();
        }
    }
}
