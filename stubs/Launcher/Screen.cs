/*
 * Part of the launcher's text device under stubs/ (see README): a stand-in screen, not a renderer.
 * It writes the page that is showing as text: the pending alert or action sheet, the page title and
 * toolbar items, then the visible elements in order, numbered where they take input. List rows are
 * built from the list's item template, one cell per item, kept while the item stays in the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LMS.Views.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Launcher
{
    /// <summary>A numbered element of the screen: a view, a list row or a toolbar item.</summary>
    public sealed class Target
    {
        public Element Element;
        public ListView List;
        public int Group;
        public int Index;
        public Cell Cell;
    }

    /// <summary>One printed screen: its text, its numbered elements and whether it shows work going on.</summary>
    public sealed class Screen
    {
        readonly StringBuilder _text = new StringBuilder();
        readonly Dictionary<ListView, Dictionary<object, Cell>> _cells;

        public List<Target> Targets { get; } = new List<Target>();
        public List<HybridWebView> WebViews { get; } = new List<HybridWebView>();
        public bool Busy { get; private set; }
        public string Text => _text.ToString();

        public Screen(Dictionary<ListView, Dictionary<object, Cell>> cells)
        {
            _cells = cells;
        }

        /// <summary>The pages from the main page to the one that is showing.</summary>
        public static List<Page> Chain(Page root)
        {
            var chain = new List<Page>();
            var page = root?.Navigation.ModalStack.LastOrDefault() ?? root;
            while (page != null)
            {
                chain.Add(page);
                if (page is MasterDetailPage md)
                    page = md.IsPresented ? md.Master : md.Detail;
                else if (page is IPageContainer<Page> container)
                    page = container.CurrentPage;
                else
                    break;
            }
            return chain;
        }

        public void Write(Page root, object dialog, IEnumerable<string> notes)
        {
            foreach (var note in notes)
                Line(0, "> " + note);
            if (dialog is AlertArguments alert)
            {
                Line(0, "! alert: " + alert.Title);
                if (!string.IsNullOrEmpty(alert.Message))
                    Line(1, alert.Message);
                Line(1, "answer: " + string.Join(" | ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null)));
            }
            else if (dialog is ActionSheetArguments sheet)
            {
                Line(0, "! choose: " + sheet.Title);
                var buttons = (sheet.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { sheet.Destruction, sheet.Cancel });
                Line(1, "answer: " + string.Join(" | ", buttons.Where(b => b != null)));
            }

            var chain = Chain(root);
            var shown = chain.LastOrDefault();
            if (shown == null)
            {
                Line(0, "(no page)");
                return;
            }
            var navigation = chain.OfType<NavigationPage>().LastOrDefault();
            if (navigation != null ? NavigationPage.GetHasNavigationBar(shown) : !string.IsNullOrEmpty(shown.Title))
            {
                var up = navigation == null ? "" : navigation.Navigation.NavigationStack.Count > 1 ? "  (up: back)" : chain[0] is MasterDetailPage ? "  (up: menu)" : "";
                Line(0, "== " + shown.Title + " ==" + up);
                var items = chain.SelectMany(p => p.ToolbarItems).ToList();
                if (items.Count > 0)
                    Line(0, "toolbar: " + string.Join("  ", items.Select(i => Number(new Target { Element = i }) + " " + (i.Text ?? Source(i.IconImageSource)) + Disabled(i.IsEnabled))));
            }
            if (shown is ContentPage content)
                Show(content.Content, 0);
        }

        void Show(Element element, int depth)
        {
            if (!Visible(element))
                return;
            if (IsTarget(element))
            {
                ShowTarget(new Target { Element = element }, element, depth);
                return;
            }
            if (element is HybridWebView web)
            {
                ShowWeb(web, depth);
                return;
            }
            var text = Describe(element);
            if (text != null)
                Line(depth, text);
            if (element is ListView list)
                ShowRows(list, depth);
            else
                foreach (var child in Children(element))
                    Show(child, depth);
        }

        void ShowTarget(Target target, Element content, int depth)
        {
            var parts = new List<string>();
            var inner = new List<Element>();
            var own = Describe(content);
            if (own != null)
                parts.Add(own);
            foreach (var child in Children(content))
                Collect(child, parts, inner);
            var enabled = !parts.Remove(DisabledPart) && (!(target.Element is VisualElement visual) || Enabled(visual));
            var dimmed = content is VisualElement shown && shown.Opacity < 1 ? "  (dimmed)" : "";
            Line(depth, Number(target) + " " + string.Join("  ", parts.Where(p => p != DisabledPart)) + Disabled(enabled) + dimmed);
            foreach (var element in inner)
                Show(element, depth + 1);
        }

        void Collect(Element element, List<string> parts, List<Element> inner)
        {
            if (!Visible(element))
                return;
            if (IsTarget(element) || element is ListView || element is HybridWebView)
            {
                inner.Add(element);
                return;
            }
            var text = Describe(element);
            if (text != null)
                parts.Add(text);
            if (element is VisualElement visual && !visual.IsEnabled)
                parts.Add(DisabledPart);
            foreach (var child in Children(element))
                Collect(child, parts, inner);
        }

        void ShowRows(ListView list, int depth)
        {
            if (list.IsRefreshing)
                Line(depth, "(refreshing)");
            if (list.ItemsSource == null)
                return;
            if (!_cells.TryGetValue(list, out var cells))
                _cells[list] = cells = new Dictionary<object, Cell>(ReferenceEqualityComparer.Instance);
            var seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
            var groups = list.IsGroupingEnabled ? list.ItemsSource.Cast<object>().ToList() : new List<object> { list.ItemsSource };
            for (var g = 0; g < groups.Count; g++)
            {
                if (list.IsGroupingEnabled)
                    Line(depth, "-- " + GroupHeader(list, groups[g]));
                var index = 0;
                foreach (var item in (IEnumerable)groups[g])
                {
                    seen.Add(item);
                    if (!cells.TryGetValue(item, out var cell))
                        cells[item] = cell = CreateCell(list, item);
                    var view = (cell as ViewCell)?.View;
                    if (cell is TextCell textCell)
                        Line(depth + 1, Number(new Target { List = list, Group = g, Index = index, Cell = cell }) + " " + textCell.Text + (string.IsNullOrEmpty(textCell.Detail) ? "" : "  " + textCell.Detail));
                    else if (view != null && Visible(view))
                    {
                        // A view with a tap gesture that covers the row takes the touch with the row: one number for both.
                        var cover = Cover(view);
                        ShowTarget(new Target { List = list, Group = g, Index = index, Cell = cell, Element = cover }, cover ?? view, depth + 1);
                    }
                    index++;
                }
            }
            foreach (var gone in cells.Keys.Where(k => !seen.Contains(k)).ToList())
                cells.Remove(gone);
        }

        static View Cover(View view)
        {
            for (Element element = view; element != null; )
            {
                if (IsTarget(element))
                    return (View)element;
                var children = Children(element).Where(Visible).ToList();
                element = children.Count == 1 ? children[0] : null;
            }
            return null;
        }

        void ShowWeb(HybridWebView web, int depth)
        {
            WebViews.Add(web);
            Line(depth, "web: " + (web.LoadedUrl ?? Start(web.LoadedContent)) + (web.IsLoadPending ? "  (loading)" : ""));
            if (web.LoadedContent != null && web.BaseUrl != null)
                Line(depth + 1, "base: " + web.BaseUrl);
            if (!string.IsNullOrEmpty(web.Credentials))
                Line(depth + 1, "credentials: " + Start(web.Credentials, 40));
            if (web.NativeFunctionNames.Any() || web.CallbackNames.Any())
                Line(depth + 1, "functions: " + string.Join(", ", web.NativeFunctionNames.Concat(web.CallbackNames)));
            foreach (var script in web.InjectedScripts)
                Line(depth + 1, "script: " + Start(script));
        }

        static Cell CreateCell(ListView list, object item)
        {
            var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
            var cell = template?.CreateContent() as Cell ?? new TextCell { Text = item?.ToString() };
            cell.BindingContext = item;
            cell.Parent = list;
            ((ICellController)cell).SendAppearing();
            return cell;
        }

        static string GroupHeader(ListView list, object group)
        {
            if (list.GroupHeaderTemplate?.CreateContent() is Cell header)
            {
                header.BindingContext = group;
                var parts = new List<string>();
                if (header is TextCell text)
                    parts.Add(text.Text);
                else if (header is ViewCell viewCell && viewCell.View != null)
                    new Screen(null).Collect(viewCell.View, parts, new List<Element>());
                return string.Join("  ", parts);
            }
            return group?.ToString();
        }

        string Number(Target target)
        {
            Targets.Add(target);
            return "[" + Targets.Count + "]";
        }

        /// <summary>Elements that take input: entries, buttons, pickers, switches and anything with a tap gesture.</summary>
        public static bool IsTarget(Element element) =>
            element is InputView || element is Button || element is Picker || element is Switch ||
            element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        static IEnumerable<Element> Children(Element element) =>
            element is ListView ? Enumerable.Empty<Element>() : ((IElementController)element).LogicalChildren.ToList();

        /// <summary>
        /// A HeightRequest or WidthRequest of exactly 0 hides the element and its children here;
        /// Forms keeps such an element visible, only laid out with no size, and the default of -1
        /// does not hide it.
        /// </summary>
        static bool Visible(Element element) =>
            !(element is VisualElement visual) || visual.IsVisible && visual.HeightRequest != 0 && visual.WidthRequest != 0;

        public static bool Enabled(VisualElement element)
        {
            for (Element e = element; e != null; e = e.Parent)
                if (e is VisualElement visual && !visual.IsEnabled)
                    return false;
            return true;
        }

        static string Disabled(bool enabled) => enabled ? "" : "  (disabled)";

        /// <summary>Marks, among the parts of a numbered line, a disabled element inside it.</summary>
        const string DisabledPart = "\0disabled";

        /// <summary>The element's own text on the screen, or null when it shows none.</summary>
        string Describe(Element element)
        {
            switch (element)
            {
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    return string.IsNullOrEmpty(text) ? null : text;
                case Image image:
                    return Source(image.Source);
                case Entry entry:
                    return "entry: " + Typed(entry.Text, entry.IsPassword) + (string.IsNullOrEmpty(entry.Placeholder) ? "" : "  (" + entry.Placeholder + ")");
                case Editor editor:
                    return "editor: " + Typed(editor.Text, false);
                case Button button:
                    return "button: " + button.Text;
                case Picker picker:
                    var items = picker.Items.Select((item, i) => i + " " + item);
                    var chosen = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "";
                    return "picker: " + picker.Title + ": " + chosen + "  {" + string.Join(" | ", items) + "}";
                case Switch toggle:
                    return "switch: " + (toggle.IsToggled ? "on" : "off");
                case ActivityIndicator indicator:
                    Busy |= indicator.IsRunning;
                    return indicator.IsRunning ? "(loading)" : null;
                case ProgressBar progress:
                    return "progress " + Math.Round(progress.Progress * 100) + "%";
                case BoxView box when box.Parent is AbsoluteLayout && AbsoluteLayout.GetLayoutFlags(box).HasFlag(AbsoluteLayoutFlags.WidthProportional):
                    return "progress " + Math.Round(AbsoluteLayout.GetLayoutBounds(box).Width * 100) + "%";
                case ListView list:
                    Busy |= list.IsRefreshing;
                    return null;
            }
            return null;
        }

        /// <summary>
        /// A password entry prints one * per typed character, whereas Android draws its own
        /// password dots in the field.
        /// </summary>
        static string Typed(string text, bool password) =>
            "\"" + (password ? new string('*', (text ?? "").Length) : text) + "\"";

        static string Source(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return string.IsNullOrEmpty(file.File) ? null : "<" + file.File + ">";
                case UriImageSource uri:
                    return "<" + uri.Uri + ">";
                case null:
                    return null;
            }
            return "<image>";
        }

        public static string Start(string text, int length = 120)
        {
            text = (text ?? "").Replace('\n', ' ').Replace('\r', ' ');
            return text.Length <= length ? text : text.Substring(0, length) + "...";
        }

        void Line(int depth, string text) => _text.Append(' ', depth * 2).Append(text).Append('\n');
    }
}
