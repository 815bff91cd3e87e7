/*
 * Maps each view model type to a page type and builds pages for view models. Register fills a
 * type-to-type dictionary, and each Resolve overload looks up that dictionary, obtains the page
 * from the Autofac container and sets the page's BindingContext to the view model. Register must
 * run for a view model before it is resolved, because the dictionary indexer throws
 * KeyNotFoundException for an unregistered type.
 */
using Autofac;
using LMS.Interfaces;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace LMS.Factories
{
    public class ViewFactory : IViewFactory
    {
        private readonly IComponentContext _componentContext;
        private readonly IDictionary<Type, Type> _map = new Dictionary<Type, Type>();

        public ViewFactory(IComponentContext componentContext)
        {
            _componentContext = componentContext;
        }

        /// <summary>
        /// Register view to handle for ViewModel
        /// </summary>
        /// <typeparam name="TViewModel"></typeparam>
        /// <typeparam name="TView"></typeparam>
        /// <remarks>Register all ViewModels and Views in App</remarks>
        public void Register<TViewModel, TView>()
            where TViewModel : class, IViewModel
            where TView : Page
        {
            // This uses indexer assignment rather than Add, so registering the same view model
            // again replaces its page type instead of throwing.
            _map[typeof(TViewModel)] = typeof(TView);
        }

        /// <summary>
        /// Resolve view by ViewModel
        /// </summary>
        /// <typeparam name="TViewModel"></typeparam>
        /// <returns>View for ViewModel</returns>
        /// <remarks>ViewModels will resolve without constructor</remarks>
        public Page Resolve<TViewModel>(Action<TViewModel> setStateAction = null) where TViewModel : class, IViewModel
        {
            TViewModel viewModel;
            // Delegates to the out overload and discards the resolved view model.
            return Resolve(out viewModel, setStateAction);
        }

        public Page Resolve<TViewModel>(out TViewModel viewModel, Action<TViewModel> setStateAction = null) where TViewModel : class, IViewModel
        {
            // The view model and the page both come from the container. The page is resolved by
            // its runtime Type, taken from the map, which is why the result needs a cast to Page.
            viewModel = _componentContext.Resolve<TViewModel>();
            var viewType = _map[typeof(TViewModel)];
            var view = (Page)_componentContext.Resolve(viewType);
            if (setStateAction != null)
            {
                viewModel.SetState(setStateAction);
            }
            view.BindingContext = viewModel;
            return view;
        }

        public Page Resolve<TViewModel>(TViewModel viewModel) where TViewModel : class, IViewModel
        {
            // The lookup uses the runtime type of the instance, not TViewModel, so a view model
            // passed as an interface still finds the page registered for its concrete class. A
            // null view model throws here.
            var viewType = _map[viewModel.GetType()];
            var view = (Page) _componentContext.Resolve(viewType);
            view.BindingContext = viewModel;
            return view;
        }
    }
}
