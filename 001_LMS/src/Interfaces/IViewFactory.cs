/*
 * Maps view model types to page types and builds pages from them.
 */
using System;
using Xamarin.Forms;

namespace LMS.Interfaces
{
	public interface IViewFactory
	{
		void Register<TViewModel, TView>()
			where TViewModel : class, IViewModel
			where TView : Page;

		Page Resolve<TViewModel>(Action<TViewModel> setStateAction = null)
			where TViewModel : class, IViewModel;

		/// <summary>
		/// Same as the first Resolve, but also hands back the view model.
		/// </summary>
		Page Resolve<TViewModel>(out TViewModel viewModel, Action<TViewModel> setStateAction = null)
			where TViewModel : class, IViewModel;

		Page Resolve<TViewModel>(TViewModel viewModel)
			where TViewModel : class, IViewModel;
	}
}
