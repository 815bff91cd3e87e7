using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using LMS.Helpers;
using LMS.Interfaces;
using LMS.Models.AppModels;
using LMS.Models.Enums;
using LMS.Resources;
using LMS.ViewModels.MenuViewModels;

namespace LMS.ViewModels
{
	public class StartViewModel : ViewModelBase
	{
		private string _name;

		private string _password;

		private bool _isLoading;

		private readonly IAccountService _accountService;

		private readonly INavigator _navigator;

		private readonly IDialogProvider _dialogProvider;

		private bool _isLoginValid;

		private bool _isNeedUrl;

		private string _baseUrl;

		private bool _isUrlValid;

		private bool _isNeedSelectUrl;

		private List<string> _urlList;

		private const string ServiceRouteConst = "/_vti_bin/Garbetro/Dashboard/Data.svc";

		/// <summary>
		/// Initializes a new instance of the <see cref="StartViewModel"/> class.
		/// </summary>
		/// <param name="accountService">IAccountService.</param>
		/// <param name="navigator">INavigator.</param>
		/// <param name="dialogProvider">IDialogProvider.</param>
		public StartViewModel(
			IAccountService accountService,
			INavigator navigator,
			IDialogProvider dialogProvider)
		{
			LoginCommand = new Command(Login, CanExecuteLogin);

			_accountService = accountService;

			_navigator = navigator;

			_dialogProvider = dialogProvider;

			var lastUsedUserName = _accountService.GetLastUserLogin();
			if (lastUsedUserName != null)
			{
				Name = lastUsedUserName;

				IsLoginValid = true;
			}
		}

		private bool CanExecuteLogin()
		{
			var isInvalidPassword = IsPasswordVisible && string.IsNullOrEmpty(Password);
			var isAllRequiredFilled = !(string.IsNullOrEmpty(Name) || isInvalidPassword)
									   && IsLoginValid;
			var isAllConditionalFilled = !IsNeedUrl || IsUrlValid;
			var isSelectedConditionalFilled = !IsNeedSelectUrl || BaseUrl != null;

			return isAllRequiredFilled && isAllConditionalFilled && isSelectedConditionalFilled;
		}

		/// <summary>
		/// Gets or sets the login command.
		/// </summary>
		/// <value>
		/// The login command.
		/// </value>
		public Command LoginCommand { get; set; }

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>
		/// The name.
		/// </value>
		public string Name
		{
			get { return _name; }
			set
			{
				SetProperty(ref _name, value);
				LoginCommand.ChangeCanExecute();

				ResetLogin();
			}
		}

		/// <summary>
		/// Gets or sets the password.
		/// </summary>
		/// <value>
		/// The password.
		/// </value>
		public string Password
		{
			get { return _password; }
			set
			{
				SetProperty(ref _password, value);
				LoginCommand.ChangeCanExecute();
			}
		}

		private bool _isPasswordVisible;

		/// <summary>
		/// Gets or sets a value indicating whether this instance is password visible.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is password visible; otherwise, <c>false</c>.
		/// </value>
		public bool IsPasswordVisible
		{
			get { return _isPasswordVisible; }
			set
			{
				SetProperty(ref _isPasswordVisible, value);
				LoginCommand.ChangeCanExecute();
			}
		}

		public bool IsUrlValid
		{
			get { return _isUrlValid; }
			set
			{
				SetProperty(ref _isUrlValid, value);
				LoginCommand.ChangeCanExecute();
			}
		}

		/// <summary>
		/// Gets or sets the domain.
		/// </summary>
		/// <value>
		/// The domain.
		/// </value>
		public string BaseUrl
		{
			get { return _baseUrl; }
			set
			{
				SetProperty(ref _baseUrl, value);

				if (IsNeedUrl)
				{
					IsPasswordVisible = false;
					_loginServiceType = null;
				}

				LoginCommand.ChangeCanExecute();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is login valid.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is login valid; otherwise, <c>false</c>.
		/// </value>
		public bool IsLoginValid
		{
			get { return _isLoginValid; }
			set
			{
				SetProperty(ref _isLoginValid, value);
				LoginCommand.ChangeCanExecute();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is need url.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is need url; otherwise, <c>false</c>.
		/// </value>
		public bool IsNeedUrl
		{
			get { return _isNeedUrl; }
			set
			{
				SetProperty(ref _isNeedUrl, value);
				LoginCommand.ChangeCanExecute();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is need select url.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is need select url; otherwise, <c>false</c>.
		/// </value>
		public bool IsNeedSelectUrl
		{
			get { return _isNeedSelectUrl; }
			set
			{
				SetProperty(ref _isNeedSelectUrl, value);
				LoginCommand.ChangeCanExecute();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is loading.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is loading; otherwise, <c>false</c>.
		/// </value>
		public bool IsLoading
		{
			get { return _isLoading; }
			set
			{
				SetProperty(ref _isLoading, value);
			}
		}

		/// <summary>
		/// Gets or sets the URL list.
		/// </summary>
		/// <value>
		/// The URL list.
		/// </value>
		public List<string> UrlList
		{
			get
			{
				return _urlList;
			}

			set
			{
				SetProperty(ref _urlList, value);
			}
		}

		private string CutUrl(string url)
		{
			if (!url.ToLower().EndsWith(ServiceRouteConst.ToLower()))
			{
				return url;
			}

			return url.Substring(0, url.Length - ServiceRouteConst.Length);
		}

		private string CreateOdataUrl(string url)
		{
			if (!url.ToLower().EndsWith(ServiceRouteConst.ToLower()))
			{
				return url + ServiceRouteConst;
			}

			return url;
		}

		private int _selectedIndex;

		/// <summary>
		/// Gets or sets the index of the selected.
		/// </summary>
		/// <value>
		/// The index of the selected.
		/// </value>
		public int SelectedIndex
		{
			get
			{
				return _selectedIndex;
			}
			set
			{
				SetProperty(ref _selectedIndex, value);

				if (value == -1)
				{
					return;
				}

				var selectedUrl = UrlList[value];

				if (selectedUrl != AppResources.ManuallyUrlItem)
				{
					IsNeedUrl = false;
					BaseUrl = selectedUrl;
					_loginServiceType = _urlWithTypeList.First(url => CutUrl(url.Item2) == selectedUrl).Item1;
					IsPasswordVisible = _loginServiceType == WebServiceTypeEnum.OnPremService;
				}
				else
				{
					IsNeedUrl = true;
					BaseUrl = "http://";
					IsPasswordVisible = false;
					_loginServiceType = null;
				}
			}
		}

		private async void Login()
		{
			if (IsNeedUrl && _loginServiceType == null)
			{
				_loginServiceType = WebServiceTypeEnum.OnPremService;
				IsPasswordVisible = true;
				return;
			}

			IsLoading = true;

			var loginResult = await LoginUser();

			if (loginResult.IsAuthorizedResult)
			{
				GoToMainPage();
				return;
			}

			if (loginResult.IsErrorResult)
			{
				ShowErrorAlert(loginResult.ErrorMessage);
			}
			else
			{
				SetLoginResult(loginResult.UrlList);
			}

			IsLoading = false;
		}

		private async Task<LoginResult> LoginUser()
		{
			if (_loginServiceType == null)
			{
				return await _accountService.LoginUser(Name);
			}

			LoginResult result;

			if (_loginServiceType == WebServiceTypeEnum.CloudService)
			{
				result = await _accountService.LoginCloudUser(Name, GetCloudDomain(BaseUrl));
			}
			else
			{
				result = await _accountService.LoginOnPremUser(Name, Password, CreateOdataUrl(BaseUrl));
			}

			return result;
		}

		private string GetCloudDomain(string baseUrl)
		{
			return Regex.Match(baseUrl, @"\w+\.sharepoint.com",
				RegexOptions.IgnoreCase).ToString().Replace("sharepoint.com", "onmicrosoft.com");
		}

		private void SetLoginResult(List<Tuple<WebServiceTypeEnum, string>> urlList)
		{
			if (urlList.IsNullOrEmpty())
			{
				SetNoUrlsState();
			}
			else
			{
				SetSeveralUrlsState(urlList);
			}
		}

		private WebServiceTypeEnum? _loginServiceType;

		private List<Tuple<WebServiceTypeEnum, string>> _urlWithTypeList;

		private void SetSeveralUrlsState(List<Tuple<WebServiceTypeEnum, string>> urlList)
		{
			_loginServiceType = null;
			BaseUrl = null;
			IsNeedSelectUrl = true;
			_urlWithTypeList = urlList;

			var tempList = urlList.Select(url => CutUrl(url.Item2)).ToList();
			tempList.Add(AppResources.ManuallyUrlItem);
			UrlList = tempList;

			var lastSelectedUrl = _accountService.GetUserUrl(Name);
			if (lastSelectedUrl != null && UrlList.Contains(CutUrl(lastSelectedUrl)))
			{
				SelectedIndex = UrlList.IndexOf(CutUrl(lastSelectedUrl));
			}
		}

		private void SetNoUrlsState()
		{
			IsNeedUrl = true;

			var cachedBaseUrl = _accountService.GetUserUrl(Name);

			BaseUrl = cachedBaseUrl != null
				? CutUrl(cachedBaseUrl)
				: "http://";
		}

		public async void ShowErrorAlert(string errorMessage)
		{
			await _dialogProvider.DisplayAlert(AppResources.ErrorMessage, errorMessage, AppResources.CancelText);
		}

		private void GoToMainPage()
		{
			_navigator.ChangeMainPage<MainViewModel>(null).Initialize();
		}

		private void ResetLogin()
		{
			_loginServiceType = null;
			_urlWithTypeList = null;
			Password = null;
			IsNeedSelectUrl = false;
			IsNeedUrl = false;
			BaseUrl = null;
			IsPasswordVisible = false;
			UrlList = null;
			SelectedIndex = -1;
		}
	}
}
