/*
 * Builds the Autofac container, links each view model to its page, then prepares shared runtime
 * state and picks the first page. Run must go first. It builds the container, registers views on
 * the resolved view factory, and only then configures the application, which resolves pages
 * through that factory. Container stays static so other code can resolve services after startup.
 */
using Autofac;
using LMS.Helpers;
using LMS.Interfaces;
using LMS.Resources;
using LMS.ViewModels;
using LMS.ViewModels.MenuViewModels;
using LMS.Views;
using Simple.OData.Client;
using System;

namespace LMS.Bootstrapping
{
    public abstract class AutofacBootstrapper
    {
        private App _application;

        public static IContainer Container { get; private set; }

        public void Run(App application)
        {
            _application = application;
            var builder = new ContainerBuilder();

            // Subclasses can override this to add registrations. The base only adds AutofacModule,
            // so an override that skips it loses the shared services.
            ConfigureContainer(builder);

            Container = builder.Build();

            var viewFactory = Container.Resolve<IViewFactory>();
            RegisterViews(viewFactory);

            ConfigureApplication(Container);
        }

        protected virtual void ConfigureContainer(ContainerBuilder builder)
        {
            builder.RegisterModule<AutofacModule>();
        }

        private void RegisterViews(IViewFactory viewFactory)
        {
            viewFactory.Register<CoursesViewModel, CoursesPage>();
            viewFactory.Register<MainViewModel, MainPage>();
            viewFactory.Register<PlayScormViewModel, PlayScormPage>();
            viewFactory.Register<StartViewModel, StartPage>();
            viewFactory.Register<ViewModels.DetailsViewModels.CourseDetailsViewModel, CourseDetailsPage>();
            // Both detail view models open the same page type.
            viewFactory.Register<ViewModels.DetailsViewModels.TrainingPlanDetailsViewModel, CourseDetailsPage>();
            viewFactory.Register<SettingsViewModel, SettingsPage>();
            viewFactory.Register<PlayNonScormViewModel, PlayNonScormPage>();
        }

        private void ConfigureApplication(IContainer container)
        {
            Container = container;

            // Records the id of the thread that is running startup.
            ThreadHelper.Initialize(Environment.CurrentManagedThreadId);

            Simple.OData.Client.V3Adapter.Reference();
            Simple.OData.Client.V4Adapter.Reference();

            var settingService = container.Resolve<ISettingService>();
            AppResources.Culture = settingService.GetCurrentCultureInfo();
            
            settingService.SetCultureInfo();
            
            var viewFactory = container.Resolve<IViewFactory>();
            var accountService = container.Resolve<IAccountService>();
	        accountService.UpdateVersion();

	        // A stored login opens MainPage and initializes its view model; otherwise the start
	        // page is shown.
	        if (accountService.CheckIsUserLogin())
            {
				MainViewModel viewModel;
	            _application.MainPage = viewFactory.Resolve(out viewModel);

				viewModel.Initialize();
            }
            else
            {
                _application.MainPage = viewFactory.Resolve<StartViewModel>();
            }
        }
    }
}
