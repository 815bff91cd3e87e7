/*
 * Shows alerts and action sheets. The two-button alert returns the user's choice as a bool, and
 * the sheet returns a string.
 */
using System.Threading.Tasks;

namespace LMS.Interfaces
{
	public interface IDialogProvider
	{
		Task DisplayAlert(string title, string message, string cancel);

		Task<bool> DisplayAlert(string title, string message, string accept, string cancel);

		Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons);
	}
}
