/*
 * Navigates by view model type. Replacing the main page is synchronous, while changing the detail
 * page, pushing and popping are asynchronous. An optional callback receives the new view model,
 * and Push can also take an existing view model.
 */
using System;
using System.Threading.Tasks;

namespace LMS.Interfaces
{
	public interface INavigator
	{
		TViewModel ChangeMainPage<TViewModel>(Action<TViewModel> setStateAction = null)
			where TViewModel : class, IViewModel;

		Task<TViewModel> ChangeDetailPage<TViewModel>(Action<TViewModel> setStateAction = null)
			where TViewModel : class, IViewModel;

		Task<IViewModel> Pop(bool animated = true);

		Task<TViewModel> Push<TViewModel>(Action<TViewModel> setStateAction = null, bool animated = true)
			where TViewModel : class, IViewModel;

		Task<TViewModel> Push<TViewModel>(TViewModel viewModel)
			where TViewModel : class, IViewModel;

		IViewModel RemovePreviousPage();
	}
}
