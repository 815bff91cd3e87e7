/*
 * The launcher's text device under stubs/ (see README): it does Android's part and no more. It keeps
 * the main thread (MainLooper), creates MainActivity and runs OnCreate, then hands each command to
 * the app the way Android would (keys, touches, intents, connectivity broadcasts, background and
 * back) and returns the screen once the main-thread queue is idle. Used by Program and by tests,
 * always on the thread that called Start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using LMS.Droid;
using LMS.Views.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;
using Button = Xamarin.Forms.Button;
using Color = Xamarin.Forms.Color;
using Dialog = Android.App.Dialog;
using ListView = Xamarin.Forms.ListView;
using Picker = Xamarin.Forms.Picker;
using Switch = Xamarin.Forms.Switch;
using View = Xamarin.Forms.View;
using Process = Android.OS.Process;
using Uri = System.Uri;

namespace Launcher
{
    public sealed class TextDevice : IDisposable
    {
        readonly TextWriter _output;
        readonly List<object> _dialogs = new List<object>();
        readonly List<string> _notes = new List<string>();
        readonly Dictionary<ListView, Dictionary<object, Cell>> _cells = new Dictionary<ListView, Dictionary<object, Cell>>();
        List<Page> _appeared = new List<Page>();
        bool _asleep;
        Launcher.Screen _screen;

        public TextDevice(TextWriter output = null)
        {
            _output = output ?? TextWriter.Null;
        }

        /// <summary>How long the main-thread queue must stay empty to count as idle.</summary>
        public TimeSpan Quiet { get; set; } = TimeSpan.FromMilliseconds(250);

        /// <summary>How long a command may keep the queue busy or a loading indicator running before the screen is printed anyway.</summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(20);

        public MainActivity Activity { get; private set; }

        /// <summary>The last printed screen.</summary>
        public string Screen => _screen?.Text ?? "";

        /// <summary>The web view on the screen, if any: tests read what it loaded through it.</summary>
        public HybridWebView WebView => _screen?.WebViews.FirstOrDefault();

        bool InBackground => _asleep || Activity.IsTaskInBackground;

        /// <summary>True once the app has finished (CloseApp) or `quit` was given.</summary>
        public bool IsFinished { get; private set; }

        /// <summary>Makes the calling thread the main thread, starts the app as Android would and returns the first screen.</summary>
        public string Start()
        {
            // A fresh process: nothing left of an app started earlier in this one (tests).
            Process.EndInPlace();
            // The app's own storage folder exists, as on Android (here $HOME/Documents: .NET gives "" for a missing one).
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
            MainLooper.Instance.Attach();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => _dialogs.Add(alert));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) => _dialogs.Add(sheet));
            Activity = new MainActivity();
            Activity.PerformCreate(null);
            Device.PlatformServices = new Services(Device.PlatformServices, Note);
            Activity.PerformResume();
            return Print();
        }

        /// <summary>Runs one command and returns the screen after it.</summary>
        public string Execute(string command)
        {
            var words = (command ?? "").Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            var verb = words.Length > 0 ? words[0] : "";
            try
            {
                Note(Run(verb, words));
            }
            catch (FormatException)
            {
                Note("usage: tap N | type N TEXT | pick N I | answer TEXT | back | up | refresh | web NAME DATA | link URL | net on|off | open URL | sleep | resume | show | quit");
            }
            return IsFinished ? "" : Print();
        }

        /// <summary>Keeps pumping the main thread until the screen satisfies the condition or the timeout passes.</summary>
        public bool WaitFor(Func<string, bool> condition, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (!condition(Render()))
            {
                if (DateTime.UtcNow >= end)
                    return false;
                MainLooper.Instance.RunOne(TimeSpan.FromMilliseconds(50));
                ShowPages();
                FinishLoads();
            }
            return true;
        }

        /// <summary>The number the screen gives the first element whose line holds the text; 0 when none does.</summary>
        public int NumberOf(string text)
        {
            foreach (Match match in Regex.Matches(Screen, @"\[(\d+)\]([^\[\n]*)"))
                if (match.Groups[2].Value.Contains(text))
                    return int.Parse(match.Groups[1].Value);
            return 0;
        }

        string Run(string verb, string[] words)
        {
            var dialog = _dialogs.LastOrDefault();
            switch (verb)
            {
                case "show":
                case "":
                    return null;
                case "quit":
                    IsFinished = true;
                    return null;
                case "answer":
                    return Answer(dialog, string.Join(" ", words.Skip(1)));
                case "resume":
                    _asleep = false;
                    Activity.PerformResume();
                    return null;
                case "open":
                    // A VIEW intent for the activity (single task): it is handed the intent and comes to the front.
                    Activity.PerformNewIntent(new Intent(Intent.ActionView, Android.Net.Uri.Parse(words.Length > 1 ? string.Join(" ", words.Skip(1)) : throw new FormatException())));
                    _asleep = false;
                    Activity.PerformResume();
                    return null;
                case "sleep":
                    // Home: the activity is paused and the app sleeps.
                    _asleep = true;
                    Activity.PerformPause();
                    return "the app went to the background";
                case "net":
                    // The connectivity broadcast to the receivers registered on the application context.
                    ConnectivityManager.SetActiveNetwork(words.Length > 1 && words[1] == "on" ? "WIFI" : words.Length > 1 && words[1] == "off" ? null : throw new FormatException());
                    return null;
            }
            if (InBackground)
                return "the app is in the background: resume";
            switch (verb)
            {
                case "back":
                    if (dialog != null)
                        return Answer(dialog, null);
                    if (Application.Current?.MainPage is MasterDetailPage menu && menu.IsPresented)
                    {
                        // The open drawer takes the back key and closes, as Android's drawer layout does.
                        ((IElementController)menu).SetValueFromRenderer(MasterDetailPage.IsPresentedProperty, false);
                        return null;
                    }
                    Activity.OnBackPressed();
                    return InBackground ? "the app went to the background" : null;
            }
            if (dialog != null)
                return "an alert is open: answer it first (or back)";
            switch (verb)
            {
                case "tap":
                    return Tap(Find(words));
                case "type":
                    return Type(Find(words), words.Length > 2 ? words[2] : "");
                case "pick":
                    return Pick(Find(words), words.Length > 2 ? int.Parse(words[2]) : throw new FormatException());
                case "up":
                    return Up();
                case "refresh":
                    return Refresh();
                case "web":
                    return Web(words.Length > 1 ? words[1] : throw new FormatException(), words.Length > 2 ? words[2] : "");
                case "link":
                    return Link(words.Length > 1 ? string.Join(" ", words.Skip(1)) : throw new FormatException());
            }
            throw new FormatException();
        }

        Target Find(string[] words)
        {
            if (words.Length < 2 || !int.TryParse(words[1], out var number))
                throw new FormatException();
            var targets = _screen?.Targets ?? new List<Target>();
            return number >= 1 && number <= targets.Count ? targets[number - 1] : null;
        }

        string Answer(object dialog, string button)
        {
            bool Is(string name) => name != null && string.Equals(name, button, StringComparison.OrdinalIgnoreCase);
            switch (dialog)
            {
                case AlertArguments alert when button == null || Is(alert.Accept) || Is(alert.Cancel):
                    _dialogs.Remove(alert);
                    alert.SetResult(button != null && Is(alert.Accept));
                    return null;
                case ActionSheetArguments sheet:
                    var choice = button == null ? null : (sheet.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { sheet.Destruction, sheet.Cancel }).FirstOrDefault(Is);
                    if (button != null && choice == null)
                        break;
                    _dialogs.Remove(sheet);
                    sheet.SetResult(choice);
                    return null;
                case null:
                    return "no alert is open";
            }
            return "no button \"" + button + "\"";
        }

        string Tap(Target target)
        {
            if (target == null)
                return "no such number on the screen";
            if (target.List != null)
            {
                if (!Launcher.Screen.Enabled(target.List))
                    return "disabled";
                if (target.List.IsGroupingEnabled)
                    target.List.NotifyRowTapped(target.Group, target.Index, target.Cell);
                else
                    target.List.NotifyRowTapped(target.Index, target.Cell);
                if (target.Element is View cover && Launcher.Screen.Enabled(cover))
                    foreach (var gesture in cover.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        gesture.SendTapped(cover);
                return null;
            }
            if (target.Element is MenuItem item)
            {
                if (!item.IsEnabled)
                    return "disabled";
                ((IMenuItemController)item).Activate();
                return null;
            }
            var view = (View)target.Element;
            if (!Launcher.Screen.Enabled(view))
                return "disabled";
            switch (view)
            {
                case Button button:
                    ((IButtonController)button).SendClicked();
                    return null;
                case Switch toggle:
                    ((IElementController)toggle).SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled);
                    return null;
                case InputView _:
                    return "type into it: type N TEXT";
                case Picker _:
                    return "choose an item: pick N I";
            }
            foreach (var gesture in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                gesture.SendTapped(view);
            return null;
        }

        string Type(Target target, string text)
        {
            if (!(target?.Element is InputView input))
                return "not an entry";
            if (!Launcher.Screen.Enabled(input))
                return "disabled";
            // As the platform's text watcher does on each keystroke: the renderer hands the text to the element.
            ((IElementController)input).SetValueFromRenderer(InputView.TextProperty, text);
            return null;
        }

        string Pick(Target target, int index)
        {
            if (!(target?.Element is Picker picker))
                return "not a picker";
            if (!Launcher.Screen.Enabled(picker))
                return "disabled";
            if (index < 0 || index >= picker.Items.Count)
                return "no item " + index;
            if (!(picker is ExtendedPicker))
            {
                ((IElementController)picker).SetValueFromRenderer(Picker.SelectedIndexProperty, index);
                return null;
            }
            // Through its renderer: touch the field, turn the number picker of the dialog it opens, press OK.
            var renderer = Platform.GetRenderer(picker) ?? Platform.CreateRendererWithContext(picker, Activity);
            ((EditText)((ViewGroup)renderer.View).GetChildAt(0)).PerformClick();
            var dialog = (AlertDialog)Dialog.Showing.Last();
            ((NumberPicker)dialog.ContentView).Value = index;
            dialog.GetButton((int)DialogButtonType.Positive).PerformClick();
            return null;
        }

        string Up()
        {
            var chain = Launcher.Screen.Chain(Application.Current?.MainPage);
            var navigation = chain.OfType<NavigationPage>().LastOrDefault();
            if (navigation == null || !NavigationPage.GetHasNavigationBar(chain.Last()))
                return "no toolbar button";
            // The toolbar's navigation button: the navigation renderer's click listener, attached on layout.
            var renderer = Platform.GetRenderer(navigation) ?? Platform.CreateRendererWithContext(navigation, Activity);
            renderer.View.Layout(0, 0, 1080, 1920);
            ((Toolbar)((ViewGroup)renderer.View).GetChildAt(0)).PerformNavigationClick();
            return null;
        }

        string Refresh()
        {
            var list = _screen?.Targets.Select(t => t.List).FirstOrDefault(l => l != null && l.IsPullToRefreshEnabled);
            if (list == null || !((IListViewController)list).RefreshAllowed)
                return "nothing to pull";
            // As the platform's swipe-refresh layout does: show the indicator, then tell the list.
            ((IElementController)list).SetValueFromRenderer(ListView.IsRefreshingProperty, true);
            ((IListViewController)list).SendRefreshing();
            return null;
        }

        string Web(string name, string data)
        {
            var web = WebView;
            if (web == null)
                return "no web view";
            // What the loaded page's script does: call a native function (its results go back to the page) or a callback.
            if (web.TryGetNativeFunction(name, out var function))
                return "returned: " + string.Join(", ", function(data) ?? new object[0]);
            if (!web.TryGetCallback(name, out var callback))
                return "no function " + name;
            callback(data);
            return null;
        }

        string Link(string url)
        {
            var web = WebView;
            if (web == null)
                return "no web view";
            // A link in the shown page is touched: the renderer reports the address the page starts loading.
            web.OnNavigating(url);
            return null;
        }

        /// <summary>What a web view's renderer does: each load it was asked for starts and finishes. True when one did.</summary>
        bool FinishLoads()
        {
            var pending = _screen.WebViews.Where(w => w.IsLoadPending).ToList();
            foreach (var web in pending)
            {
                web.OnNavigating(web.CurrentUrl);
                web.OnLoadFinished();
            }
            return pending.Count > 0;
        }

        void Note(string note)
        {
            if (!string.IsNullOrEmpty(note))
                _notes.Add(note);
        }

        /// <summary>Pumps the main thread until its queue stays empty (and no loading indicator runs), then prints the screen.</summary>
        string Print()
        {
            var end = DateTime.UtcNow + Timeout;
            while (!IsFinished)
            {
                var late = DateTime.UtcNow >= end;
                if (MainLooper.Instance.RunOne(Quiet) && !late)
                    continue;
                if (ShowPages() && !late)
                    continue;
                Render();
                if (!late && FinishLoads())
                    continue;
                if (late || !_screen.Busy || _dialogs.Count > 0)
                    break;
            }
            if (Activity.IsFinishing)
                IsFinished = true;
            var text = IsFinished ? string.Join("", _notes.Select(n => "> " + n + "\n")) + "(the app has closed)\n"
                : InBackground ? string.Join("", _notes.Select(n => "> " + n + "\n")) + "(the app is in the background: resume or open URL brings it back)\n"
                : Render();
            _notes.Clear();
            _output.Write(text);
            _output.WriteLine(new string('-', 40));
            _output.Flush();
            return text;
        }

        string Render()
        {
            _screen = new Launcher.Screen(_cells);
            _screen.Write(Application.Current?.MainPage, _dialogs.LastOrDefault(), _notes);
            return _screen.Text;
        }

        /// <summary>
        /// What the platform does for the pages it shows: IsPlatformEnabled on each (so their alerts
        /// fire), Appearing on those that come into view and Disappearing on those that leave it.
        /// True when anything changed.
        /// </summary>
        bool ShowPages()
        {
            if (Activity.IsFinishing)
                IsFinished = true;
            var root = Application.Current?.MainPage;
            var changed = false;
            foreach (var page in Pages(root, true).Distinct())
            {
                if (!page.IsPlatformEnabled)
                {
                    page.IsPlatformEnabled = true;
                    changed = true;
                }
            }
            var appeared = Pages(root, false).Distinct().ToList();
            foreach (var page in _appeared.Except(appeared).Reverse())
                page.SendDisappearing();
            foreach (var page in appeared.Except(_appeared))
            {
                page.SendAppearing();
                changed = true;
            }
            _appeared = appeared;
            return changed;
        }

        /// <summary>The page and those it holds: all of them, or only those in view (a navigation stack's top).</summary>
        static IEnumerable<Page> Pages(Page page, bool all)
        {
            if (page == null)
                yield break;
            yield return page;
            var children = new List<Page>();
            if (page is MasterDetailPage md)
                children.AddRange(new[] { md.Master, md.Detail });
            else if (page is NavigationPage navigation)
                children.AddRange(all ? navigation.Navigation.NavigationStack : new[] { navigation.CurrentPage });
            else if (page is IPageContainer<Page> container)
                children.Add(container.CurrentPage);
            if (page.Parent is Application)
                children.AddRange(all ? page.Navigation.ModalStack : page.Navigation.ModalStack.Reverse().Take(1));
            foreach (var child in children)
                foreach (var inner in Pages(child, all))
                    yield return inner;
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            Process.EndInPlace();
        }

        /// <summary>The platform's services, but an opened address is shown on the screen: "open URI".</summary>
        sealed class Services : IPlatformServices
        {
            readonly IPlatformServices _inner;
            readonly Action<string> _note;

            public Services(IPlatformServices inner, Action<string> note)
            {
                _inner = inner;
                _note = note;
            }

            public void OpenUriAction(Uri uri) => _note("open " + uri);

            public bool IsInvokeRequired => _inner.IsInvokeRequired;
            public string RuntimePlatform => _inner.RuntimePlatform;
            public OSAppTheme RequestedTheme => _inner.RequestedTheme;
            public void BeginInvokeOnMainThread(Action action) => _inner.BeginInvokeOnMainThread(action);
            public Ticker CreateTicker() => _inner.CreateTicker();
            public Assembly[] GetAssemblies() => _inner.GetAssemblies();
            public string GetHash(string input) => _inner.GetHash(input);
            public string GetMD5Hash(string input) => _inner.GetMD5Hash(input);
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => _inner.GetNamedSize(size, targetElementType, useOldSizes);
            public Color GetNamedColor(string name) => _inner.GetNamedColor(name);
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => _inner.GetNativeSize(view, widthConstraint, heightConstraint);
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => _inner.GetStreamAsync(uri, cancellationToken);
            public IIsolatedStorageFile GetUserStoreForApplication() => _inner.GetUserStoreForApplication();
            public void StartTimer(TimeSpan interval, Func<bool> callback) => _inner.StartTimer(interval, callback);
            public void QuitApplication() => _inner.QuitApplication();
        }
    }
}
