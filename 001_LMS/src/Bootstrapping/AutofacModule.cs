/*
 * Registers every view model, page, service, repository and SCORM component with Autofac. View
 * models and pages use Autofac's default lifetime, so each resolve yields a new object, while
 * services are single instances shared for the container's life. The two web service repositories
 * are keyed by service type, which lets callers pick the on-prem or the cloud one at runtime. A
 * Func<Page> gives whichever page is visible at the moment it is invoked.
 */
using Autofac;
using Garbetro.SCORM.Engine;
using LMS.DAL;
using LMS.Factories;
using LMS.Interfaces;
using LMS.Models;
using LMS.Models.Enums;
using LMS.Services;
using LMS.ViewModels;
using LMS.ViewModels.DetailsViewModels;
using LMS.ViewModels.MenuViewModels;
using LMS.Views;
using LMS.WebServices;
using System;
using Xamarin.Forms;

namespace LMS.Bootstrapping
{
    public class AutofacModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<CourseViewModel>();
            builder.RegisterType<CoursesViewModel>();
            builder.RegisterType<StartViewModel>();
            builder.RegisterType<MainViewModel>();
            builder.RegisterType<CourseDetailsViewModel>();
            builder.RegisterType<ScormViewModel>();
            builder.RegisterType<PlayScormViewModel>();
            builder.RegisterType<SettingsViewModel>();
            builder.RegisterType<LocaleItemViewModel>();
            builder.RegisterType<PlayNonScormViewModel>();
            builder.RegisterType<TrainingPlanDetailsViewModel>();
            builder.RegisterType<TrainingPlanCourseViewModel>();

            builder.RegisterType<PlayScormPage>();
            builder.RegisterType<StartPage>();
            builder.RegisterType<MainPage>();
            builder.RegisterType<CoursesPage>();
            builder.RegisterType<CourseDetailsPage>();
            builder.RegisterType<SettingsPage>();
            builder.RegisterType<PlayNonScormPage>();

            builder.RegisterType<ViewFactory>().As<IViewFactory>().SingleInstance();
            builder.RegisterType<Navigator>().As<INavigator>().SingleInstance();
            builder.RegisterType<SettingService>().As<ISettingService>().SingleInstance();
            builder.RegisterType<ScormService>().As<IScormService>().SingleInstance();
            builder.RegisterType<CourseService>().As<ICourseService>().SingleInstance();
            builder.RegisterType<SynchronizationService>().As<ISynchronizationService>().SingleInstance();
            builder.RegisterType<ImageService>().As<IImageService>().SingleInstance();
            builder.RegisterType<AccountService>().As<IAccountService>().SingleInstance();
            builder.RegisterType<DialogService>().As<IDialogProvider>().SingleInstance();
            builder.RegisterType<InsightService>().As<IInsightService>().SingleInstance();

            // Keyed but not single instance, so each keyed resolve creates a fresh repository.
            builder.RegisterType<OnPremServiceRepository>().Keyed<IWebServiceRepository>(WebServiceTypeEnum.OnPremService);
            builder.RegisterType<CloudServiceRepository>().Keyed<IWebServiceRepository>(WebServiceTypeEnum.CloudService);

            builder.RegisterType<Mappers>().As<IMappers>().SingleInstance();

            // One engine and one callback handler are shared by everything that resolves them.
            builder.RegisterType<ScormEngine>().As<IScormEngine>().SingleInstance();
            builder.RegisterType<UniqJavaScriptCallBackHandler>().As<IJavaScriptCallBackHandler>().SingleInstance();

            builder.RegisterType<DbRepository>().As<IDbRepository>().SingleInstance();

            // Evaluated on each call, so it reflects the page shown at that moment. A
            // MasterDetailPage is replaced by its Detail, and a page container such as a
            // NavigationPage yields its CurrentPage. For example, a master-detail root whose
            // detail is a navigation stack topped by the courses page returns that courses page.
            builder.RegisterInstance<Func<Page>>(() =>
            {
                var rootPage = Application.Current.MainPage;
                var mdPage = rootPage as MasterDetailPage;
                if (mdPage != null)
                {
                    rootPage = mdPage.Detail;
                }

                var pageContainerPage = rootPage as IPageContainer<Page>;
                if (pageContainerPage != null)
                {
                    return pageContainerPage.CurrentPage;
                }

                return rootPage;
            });

            // Registered only as IPage, so resolving IDialogProvider still yields DialogService,
            // not this proxy.
            builder.RegisterType<PageProxy>().As<IPage>().SingleInstance();
        }
    }
}
