/*
 * Combines dialog methods with access to Xamarin.Forms navigation.
 */
using Xamarin.Forms;

namespace LMS.Interfaces
{
	public interface IPage : IDialogProvider
	{
		INavigation Navigation { get; }
	}
}
