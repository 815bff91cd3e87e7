/*
 * Forwards alert and action-sheet requests to the IPage given to the constructor, so code that
 * depends on IDialogProvider can show dialogs without holding the page. Each method returns that
 * page's task, which carries the chosen answer where there is one.
 */
using System.Threading.Tasks;
using LMS.Interfaces;
using Xamarin.Forms;

namespace LMS.Services
{
    public class DialogService : IDialogProvider
    {
        readonly IPage _page;

        public DialogService(IPage page)
        {
            _page = page;
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            return _page.DisplayAlert(title, message, cancel);
        }

        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            return await _page.DisplayAlert(title, message, accept, cancel);
        }

        public async Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            return await _page.DisplayActionSheet(title, cancel, destruction, buttons);
        }
    }
}
