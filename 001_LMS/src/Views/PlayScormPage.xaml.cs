/*
 * Hosts a SCORM course in a hybrid web view and routes its JavaScript API calls to the bound
 * PlayScormViewModel. On first appearance the page builds an init script from three parts: the API
 * constructor, a native callback shim and the API body. Depending on the platform, it then wraps
 * the course in a generated iframe page or loads it directly. The navigation buttons disable the
 * layout, store the request on the view model and reload the content. The LoadFinished handler
 * then resizes the iframe, runs NavigateScorm for the stored request and re-enables the layout.
 */
using System;
using Garbetro.SCORM.Engine;
using Garbetro.SCORM.Standards.ActivityTree;
using LMS.Helpers;
using LMS.Interfaces;
using LMS.Resources;
using Xamarin.Forms;
using LMS.Views.CustomViews;

namespace LMS.Views
{
    public partial class PlayScormPage : ContentPage
    {
        /// <summary>
        /// Javascript injector
        /// </summary>
        public static readonly BindableProperty JsInjectProperty = BindableProperty.Create<PlayScormPage, string>(
            p => p.JsInject, default(string), BindingMode.TwoWay);

        /// <summary>
        /// Two-way bound to the view model; its change handler hides the navigation bar while the
        /// value is true.
        /// </summary>
        public static readonly BindableProperty IsFullScreenProperty = BindableProperty.Create(nameof(IsFullScreen),
                typeof(bool), typeof(PlayScormPage), false, BindingMode.TwoWay, null, IsFullScreenPropertyChanged);

        /// <summary>
        /// Supplies the JavaScript function name that both the generated shim and the native
        /// function registration use, so the two always match.
        /// </summary>
        private readonly IJavaScriptCallBackHandler _jsHandler;
        private readonly IFileService _fileService;
        /// <summary>
        /// Created on first appearance only, so it is null before then.
        /// </summary>
        private Views.CustomViews.HybridWebView _hybridWebView;

        /// <summary>
        /// Shared by the generated iframe markup and the resize script in SetIframeSize.
        /// </summary>
        private const string IframeId = "iframeWindow";
        /// <summary>
        /// Registered as a web view callback and also called by name from the iOS close-window
        /// script, so both uses must stay the same.
        /// </summary>
        private const string WindowCloseCallbackName = "windowclosecallback";

        /// <summary>
        /// OnAppearing fires each time the page comes back into view, so this flag keeps the web
        /// view from being built and loaded more than once.
        /// </summary>
        private bool _isLoaded;

        public PlayScormPage(IJavaScriptCallBackHandler jsHandler, IFileService fileService)
        {
            InitializeComponent();
            if (Device.OS != TargetPlatform.WinPhone)
            {
                var fullScreen = new ToolbarItem
                {
                    Icon = "fullscreen.png",
                    Order = ToolbarItemOrder.Primary,
                    Text = AppResources.FullScreenButton
                };
                fullScreen.SetBinding(MenuItem.CommandProperty, "ChangeFullScreenModeCommand");
                ToolbarItems.Add(fullScreen);
            }

            _jsHandler = jsHandler;
            _fileService = fileService;
            // Binds to same-named view model properties, so the view model can push script into
            // the page and toggle full screen.
            this.SetBinding(JsInjectProperty, new Binding("JsInject"));
            this.SetBinding(IsFullScreenProperty,  new Binding("IsFullScreen"));
        }

        public string JsInject
        {
            get { return (string)GetValue(JsInjectProperty); }
            set { SetValue(JsInjectProperty, value); }
        }

        public bool IsFullScreen
        {
            get { return (bool)GetValue(IsFullScreenProperty); }
            set { SetValue(IsFullScreenProperty, value); }
        }

        private static void IsFullScreenPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            NavigationPage.SetHasNavigationBar(bindable, !(bool)newValue);
        }

        /// <summary>
        /// In full screen, the back press only leaves full screen and is consumed by returning
        /// true; otherwise returning false lets normal back navigation happen.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            var viewModel = (ViewModels.PlayScormViewModel)BindingContext;
            if (viewModel.IsFullScreen)
            {
                viewModel.IsFullScreen = false;
                return true;
            }

            return false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            LoadWebView();
        }

        private void LoadWebView()
        {
            if (_isLoaded)
            {
                return;
            }

            _isLoaded = true;
            var viewModel = (ViewModels.PlayScormViewModel)BindingContext;
            var initializeJs = GetWebViewInitJs(viewModel);

            _hybridWebView = new Views.CustomViews.HybridWebView(initializeJs);

            _hybridWebView.BackgroundColor = Color.White;
            _hybridWebView.VerticalOptions = LayoutOptions.FillAndExpand;
            _hybridWebView.HorizontalOptions = LayoutOptions.FillAndExpand;

            // Course calls to the shim function arrive here and are answered with the view model's
            // result; while the view is disabled, an empty array is returned and the course gets
            // no value.
            _hybridWebView.RegisterNativeFunction(_jsHandler.CallBack, callback =>
            {
                if (viewModel.IsViewEnable)
                {
                    var callBackResult = viewModel.ProcessCallback(callback);
                    return new object[] { callBackResult };
                }

                return new object[0];
            });
            // Records an ExitAll request before blanking the page, so if the blank load raises
            // LoadFinished, that handler calls NavigateScorm for the exit.
            _hybridWebView.RegisterCallback(WindowCloseCallbackName, x =>
            {
                viewModel.ClickedButtonType = NavigationRequestEnum.ExitAll;
                _hybridWebView.Uri = new Uri("about:blank");
            });
            _hybridWebView.DoubleTap += (sender, args) => { viewModel.ChangeFullScreenModeCommand.Execute(null); };

            // Runs after every load, including the reloads triggered by the navigation buttons,
            // which is when a stored request is carried out.
            _hybridWebView.LoadFinished += (sender, e) =>
            {
                SetIframeSize();
                if (viewModel.ClickedButtonType != null)
                {
                    viewModel.NavigateScorm();
                }

                if (viewModel.IsViewEnable)
                {
                    MainLayout.IsEnabled = true;
                }
            };

            MainLayout.Children.Add(_hybridWebView);

            var navigationUrl = viewModel.InitResult.NavigationUrl;
            // Strips one leading slash, so "/index.html" becomes "index.html" and can be joined to
            // ContentPath with a single "/".
            navigationUrl = navigationUrl.StartsWith("/") ? navigationUrl.Substring(1, navigationUrl.Length - 1) : navigationUrl;

            // iOS loads the course page directly, while Android and WinPhone wrap it in an iframe
            // page that carries the init script; other platforms load nothing.
            switch (Device.OS)
            {
                case TargetPlatform.iOS:
                    InitializeIosWebView(navigationUrl, viewModel);
                    break;
                case TargetPlatform.Android:
                    InitializeAndroidWebView(navigationUrl, initializeJs, viewModel);
                    break;
                case TargetPlatform.WinPhone:
                    InitializeWindowsWebView(navigationUrl, initializeJs, viewModel);
                    break;
            }
        }

        private void InitializeWindowsWebView(string navigationUrl, string initializeJs, ViewModels.PlayScormViewModel viewModel)
        {
            // The iframe starts 20 units smaller than the web view; SetIframeSize later resets it
            // from the current size with the same margin.
            var code = "<html> <head> <script type='text/javascript'> " + initializeJs + " </script> </head> "
                    + $"<body> <iframe id='{IframeId}' src='{navigationUrl}' width='{_hybridWebView.Width - 20}' "
                    + $"height='{_hybridWebView.Height - 20}' style='border: none'></iframe> </body ></html>";

            // The page is saved to the temp directory on both paths but is only loaded from that
            // file for downloaded courses.
            var url = _fileService.SaveInTempDirectory(code, viewModel.Scorm.Id);

            if (viewModel.IsCourseDownloaded)
            {
                _hybridWebView.LoadFromContent(url, viewModel.ContentPath);
            }
            else
            {
                _hybridWebView.LoadContent(code, viewModel.ContentPath);
            }
        }

        private void InitializeAndroidWebView(string navigationUrl, string initializeJs, ViewModels.PlayScormViewModel viewModel)
        {
            // For downloaded courses, the file URL uses the unstripped NavigationUrl and relies on
            // its leading slash as the separator; online courses join ContentPath and the stripped
            // path with "/".
            var scormUrl = viewModel.IsCourseDownloaded ? "file:///" + viewModel.ContentPath + viewModel.InitResult.NavigationUrl :
                           viewModel.ContentPath + "/" + navigationUrl;

            var code = "<html> <head> <script type='text/javascript'> " + initializeJs + " </script> </head> "
                       + $"<body> <iframe id='{IframeId}' src='{scormUrl}' width='{_hybridWebView.Width - 10}' "
                       + $"height='{_hybridWebView.Height - 10}' style='border: none'></iframe> </body ></html>";

            if (viewModel.IsCourseDownloaded)
            {
                var url = _fileService.SaveInTempDirectory(code, viewModel.Scorm.Id);
                _hybridWebView.LoadFromContent(url, viewModel.ContentPath);
            }
            else
            {
                _hybridWebView.LoadContent(code, viewModel.ContentPath);
            }
        }

        private void InitializeIosWebView(string navigationUrl, ViewModels.PlayScormViewModel viewModel)
        {
            if (viewModel.IsCourseDownloaded)
            {
                // No wrapper page exists on iOS, so there is no iframe to resize, which is why
                // SetIframeSize skips this platform.
                _hybridWebView.LoadFromContent(navigationUrl, viewModel.ContentPath);
            }
            else
            {
                _hybridWebView.Uri = new Uri(viewModel.ContentPath + "/" + navigationUrl);
            }
        }

        /// <summary>
        /// The shim retries itself every 100 ms until the bridge's NativeFunc exists, then forwards
        /// the data and the course's callback through it.
        /// </summary>
        private string GetWebViewInitJs(ViewModels.PlayScormViewModel viewModel)
        {
            var nativeCallBackFunction = $"function {_jsHandler.CallBack}(data, callback) {{ if (typeof NativeFunc === 'undefined') {{ setTimeout(function() {{ " +
                           $"{_jsHandler.CallBack}(data, callback); }}, 100); }} else {{ NativeFunc('{_jsHandler.CallBack}', data, function (cbData) {{ callback(cbData); }}); }} }};";

            // Replaces window.parent with an empty object holding the API, so content that looks
            // for the SCORM API on its parent finds it there.
            var constructorJs = "window.parent = {}; window.parent." + viewModel.InitResult.JavaScriptApi.Constructor + ";";

            var initializeJs = constructorJs + " " + nativeCallBackFunction + " " + viewModel.InitResult.JavaScriptApi.Body;

            // Only iOS gets the close-window hook, because its page is loaded without the iframe
            // wrapper.
            if (Device.OS == TargetPlatform.iOS)
            {
                initializeJs += GetWindowCloseJs();
            }

            return initializeJs;
        }

        /// <summary>
        /// Overrides top.close to post a "closeWindow" message; the listener turns the first such
        /// message into the native window-close callback, and the top.windowClosed flag ignores any
        /// repeats.
        /// </summary>
        private string GetWindowCloseJs()
        {
            var closeWindowMessage = "closeWindow";

            return " window.addEventListener('message',function(event) { if(event.data === '" + closeWindowMessage + "' && !top.windowClosed) " +
                   "{ top.windowClosed = true; Native('" + WindowCloseCallbackName + "','');} },false); top.close = function(){ " +
                   "this.postMessage('" + closeWindowMessage + "','*');};";
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Keeps the iframe sized to the web view after rotation or resize.
            SetIframeSize();
        }

        private void SetIframeSize()
        {
            // Skipped on iOS, where no iframe exists, and before the web view has been created.
            if (Device.OS != TargetPlatform.iOS && _hybridWebView != null)
            {
                var command = "var iframe = document.getElementById('" + IframeId + "'); if (iframe != null)" +
                              $"{{ iframe.width = {_hybridWebView.Width - 20}; " +
                              $"iframe.height = {_hybridWebView.Height - 20}; }}";

                _hybridWebView.InjectJavaScript(command);
            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // Runs whenever the bound JsInject value changes and executes that script in the
            // current page; it relies on the web view already existing.
            if (propertyName == "JsInject")
            {
                _hybridWebView.InjectJavaScript(JsInject);
            }
        }

        private void PreviousButtonClicked(object sender, EventArgs args)
        {
            NavigationButtonClicked(NavigationRequestEnum.Previous);
        }

        private void ExitButtonClicked(object sender, EventArgs args)
        {
            NavigationButtonClicked(NavigationRequestEnum.ExitAll);
        }

        private void NextButtonClicked(object sender, EventArgs args)
        {
            NavigationButtonClicked(NavigationRequestEnum.Continue);
        }

        private void PauseButtonClicked(object sender, EventArgs args)
        {
            NavigationButtonClicked(NavigationRequestEnum.SuspendAll);
        }

        /// <summary>
        /// The layout stays disabled until LoadFinished re-enables it, which only happens while
        /// IsViewEnable is true, so further taps are blocked during the reload. Before the web view
        /// exists, the request is only stored.
        /// </summary>
        private void NavigationButtonClicked(NavigationRequestEnum buttonType)
        {
            MainLayout.IsEnabled = false;
            var viewModel = (ViewModels.PlayScormViewModel)BindingContext;
            viewModel.ClickedButtonType = buttonType;
            _hybridWebView?.ReloadContent();
        }
    }
}
