/*
 * Sends navigation and dialog calls to whatever page a delegate returns at the moment of each
 * call. This means callers need no fixed page reference and always reach the page shown then.
 */
using System;
using System.Threading.Tasks;
using LMS.Interfaces;
using Xamarin.Forms;

namespace LMS.Services
{
    /// <summary>
    /// Shows dialogs on, and navigates from, the page that is visible at the moment of the call.
    /// </summary>
    public class PageProxy : IPage
    {
        /// <summary>
        /// The delegate runs on every access. It must return a page once the app shows one, or
        /// every member here throws on the null result.
        /// </summary>
        readonly Func<Page> _page;

        public PageProxy(Func<Page> page)
        {
            _page = page;
        }

        public INavigation Navigation
        {
            get { return _page().Navigation; }
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            return _page().DisplayAlert(title, message, cancel);
        }

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            return _page().DisplayAlert(title, message, accept, cancel);
        }

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            return _page().DisplayActionSheet(title, cancel, destruction, buttons);
        }
    }
}
