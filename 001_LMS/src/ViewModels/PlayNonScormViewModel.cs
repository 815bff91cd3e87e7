/*
 * Holds the URL, name and credentials that a page binds to for showing a non-SCORM course.
 * ClosePageCommand closes that page through the navigator. Each property raises change
 * notification through SetProperty.
 */
using System.Windows.Input;
using LMS.Interfaces;
using Xamarin.Forms;

namespace LMS.ViewModels
{
	public class PlayNonScormViewModel : ViewModelBase
	{
		readonly INavigator _navigator;

		string _courseUrl;
		string _courseName;
		string _credentials;

		public PlayNonScormViewModel(INavigator navigator)
		{
			_navigator = navigator;
			ClosePageCommand = new Command (ClosePage);
		}

		async void ClosePage()
		{
			// Pops the current page off the navigator when the user closes it.
			await _navigator.Pop (true);
		}

		public ICommand ClosePageCommand { get; set; }

		public string CourseUrl
		{
			get { return _courseUrl; }
			set { SetProperty(ref _courseUrl, value); }
		}

		public string Credentials
		{
			get { return _credentials; }
			set { SetProperty(ref _credentials, value); }
		}

		public string CourseName
		{
			get { return _courseName; }
			set { SetProperty(ref _courseName, value); }
		}
	}
}
