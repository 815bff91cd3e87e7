/*
 * A web view that the page's scripts can call back into. The view keeps what a platform renderer
 * needs: the address or HTML it was asked to load (with its base address), the script run at start,
 * the scripts injected since the last load, the native functions and callbacks registered by name,
 * and the navigation history. The renderer loads the page, calls the registered functions for it,
 * and reports back through OnNavigating, OnProgress, OnLoadFinished and OnDoubleTap.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace LMS.Views.CustomViews
{
    public class HybridWebView : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source),
            typeof(string), typeof(HybridWebView), null, propertyChanged: OnSourceChanged);

        public static readonly BindableProperty CourseUrlProperty = BindableProperty.Create(nameof(CourseUrl),
            typeof(string), typeof(HybridWebView), null);

        public static readonly BindableProperty CredentialsProperty = BindableProperty.Create(nameof(Credentials),
            typeof(string), typeof(HybridWebView), null);

        /// <summary>
        /// Raised when the platform begins loading an address; the argument is the address
        /// </summary>
        public event EventHandler<string> Navigating;

        /// <summary>
        /// Raised when the platform has finished loading the page
        /// </summary>
        public event EventHandler LoadFinished;

        /// <summary>
        /// Raised while the page loads, with the part loaded from 0 to 1
        /// </summary>
        public event EventHandler<double> OnProgressChanged;

        public event EventHandler DoubleTap;

        /// <summary>
        /// Raised by ResetCookies for the platform, which clears the cookies of all web views
        /// </summary>
        public static event EventHandler CookiesResetRequested;

        private readonly Dictionary<string, Func<string, object[]>> _nativeFunctions = new Dictionary<string, Func<string, object[]>>();
        private readonly Dictionary<string, Action<string>> _callbacks = new Dictionary<string, Action<string>>();
        private readonly List<string> _injectedScripts = new List<string>();
        private readonly List<Tuple<string, string, string>> _history = new List<Tuple<string, string, string>>();
        private int _historyIndex = -1;
        private Uri _uri;

        /// <summary>
        /// Class Constructor for XAML
        /// </summary>
        public HybridWebView() : this(null)
        {
        }

        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="initJs">Script that runs in each page before the page's own scripts</param>
        public HybridWebView(string initJs)
        {
            InitJavaScript = initJs;
        }

        #region Properties

        /// <summary>
        /// Address to load
        /// </summary>
        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// Address to load; setting it loads it
        /// </summary>
        public Uri Uri
        {
            get { return _uri; }
            set
            {
                _uri = value;
                if (value != null)
                {
                    StartUrl = value.AbsoluteUri;
                    Load(value.AbsoluteUri, null, null, true);
                }
            }
        }

        public string CourseUrl
        {
            get { return (string)GetValue(CourseUrlProperty); }
            set { SetValue(CourseUrlProperty, value); }
        }

        /// <summary>
        /// Encrypted credentials the platform hands to the LMS site with the course address
        /// </summary>
        public string Credentials
        {
            get { return (string)GetValue(CredentialsProperty); }
            set { SetValue(CredentialsProperty, value); }
        }

        public string InitJavaScript { get; }

        /// <summary>
        /// Address of the page loaded or asked for, null for HTML content
        /// </summary>
        public string LoadedUrl { get; private set; }

        /// <summary>
        /// HTML content loaded or asked for, null for an address
        /// </summary>
        public string LoadedContent { get; private set; }

        /// <summary>
        /// Base address of the HTML content or of the local file
        /// </summary>
        public string BaseUrl { get; private set; }

        /// <summary>
        /// True from a load, reload or step back until the platform reports it finished
        /// </summary>
        public bool IsLoadPending { get; private set; }

        /// <summary>
        /// Scripts injected since the last load, in order
        /// </summary>
        public IReadOnlyList<string> InjectedScripts => _injectedScripts;

        public IEnumerable<string> NativeFunctionNames => _nativeFunctions.Keys;

        public IEnumerable<string> CallbackNames => _callbacks.Keys;

        /// <summary>
        /// Address the app last asked to load
        /// </summary>
        public string StartUrl { get; private set; }

        /// <summary>
        /// Address of the page in the history that is showing
        /// </summary>
        public string CurrentUrl => _historyIndex < 0 ? null : _history[_historyIndex].Item1 ?? _history[_historyIndex].Item3;

        public bool CanGoBack => _historyIndex > 0;

        #endregion

        #region Methods called by the app

        /// <summary>
        /// Loads HTML content
        /// </summary>
        public void LoadContent(string content, string baseUri = null)
        {
            Load(null, content, baseUri, true);
        }

        /// <summary>
        /// Loads a local file
        /// </summary>
        public void LoadFromContent(string contentFullName, string baseUri = null)
        {
            StartUrl = contentFullName;
            Load(contentFullName, null, baseUri, true);
        }

        public void InjectJavaScript(string script)
        {
            _injectedScripts.Add(script);
        }

        /// <summary>
        /// Loads the page that is showing again
        /// </summary>
        public void ReloadContent()
        {
            if (_historyIndex >= 0)
            {
                var page = _history[_historyIndex];
                Load(page.Item1, page.Item2, page.Item3, false);
            }
        }

        public void GoBack()
        {
            if (!CanGoBack)
            {
                return;
            }

            _historyIndex--;
            ReloadContent();
        }

        /// <summary>
        /// Registers a function the page calls with a string; its results go back to the page
        /// </summary>
        public void RegisterNativeFunction(string name, Func<string, object[]> func)
        {
            _nativeFunctions[name] = func;
        }

        /// <summary>
        /// Registers an action the page calls with a string
        /// </summary>
        public void RegisterCallback(string name, Action<string> action)
        {
            _callbacks[name] = action;
        }

        public static void ResetCookies()
        {
            CookiesResetRequested?.Invoke(null, EventArgs.Empty);
        }

        #endregion

        #region Methods called by the platform

        public bool TryGetNativeFunction(string name, out Func<string, object[]> func)
        {
            return _nativeFunctions.TryGetValue(name, out func);
        }

        public bool TryGetCallback(string name, out Action<string> action)
        {
            return _callbacks.TryGetValue(name, out action);
        }

        /// <summary>
        /// The page starts loading an address: a new one (a link) goes into the history
        /// </summary>
        public void OnNavigating(string url)
        {
            if (url != CurrentUrl)
            {
                Load(url, null, null, true);
            }

            Navigating?.Invoke(this, url);
        }

        public void OnProgress(double progress)
        {
            OnProgressChanged?.Invoke(this, progress);
        }

        public void OnLoadFinished()
        {
            IsLoadPending = false;
            LoadFinished?.Invoke(this, EventArgs.Empty);
        }

        public void OnDoubleTap()
        {
            DoubleTap?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        private static void OnSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (HybridWebView)bindable;
            if (newValue != null)
            {
                view.StartUrl = (string)newValue;
                view.Load((string)newValue, null, null, true);
            }
        }

        private void Load(string url, string content, string baseUrl, bool isNewPage)
        {
            if (isNewPage)
            {
                _history.RemoveRange(_historyIndex + 1, _history.Count - _historyIndex - 1);
                _history.Add(Tuple.Create(url, content, baseUrl));
                _historyIndex++;
            }

            LoadedUrl = url;
            LoadedContent = content;
            BaseUrl = baseUrl;
            _injectedScripts.Clear();
            IsLoadPending = true;
        }
    }
}
