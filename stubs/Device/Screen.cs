// Stand-in for the phone's screen: the platform side of the shown pages (renderers, platform-enabled views, layout, appearing) and the screen drawn as text, with numbered targets for the commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Android;
using Microcharts.Forms;
using Rg.Plugins.Popup.Services;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace DeviceStandIn
{
    /// <summary>
    /// The platform's part of Xamarin.Forms is reduced to what the pages need. Each shown element
    /// is marked platform-enabled and gets the renderer registered for its type. Pages whose parent
    /// is the Application are laid out at the screen size, and Appearing and Disappearing are sent
    /// when the chain of shown pages changes. The screen is then written as indented text, and its
    /// tappable elements are numbered into Targets for Phone's commands.
    /// </summary>
    sealed class Target
    {
        public object Item;
        public Action Tap;
    }

    sealed class Screen
    {
        readonly ConditionalWeakTable<Element, object> platformed = new ConditionalWeakTable<Element, object>();
        readonly ConditionalWeakTable<Cell, object> appeared = new ConditionalWeakTable<Cell, object>();
        List<Page> shown = new List<Page>();
        List<Rg.Plugins.Popup.Pages.PopupPage> shownPopups = new List<Rg.Plugins.Popup.Pages.PopupPage>();
        StringBuilder text;
        int indent;

        public List<Target> Targets { get; } = new List<Target>();
        public bool StartedWork { get; private set; }

        static Size Size => Device.Info.ScaledScreenSize;

        // The pages the phone shows: the main page or the top modal page, with their current child pages.
        static List<Page> Chain()
        {
            var chain = new List<Page>();
            var app = Application.Current;
            for (Page page = app?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? app?.MainPage; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
                chain.Add(page);
            return chain;
        }

        // After each main-loop step, as a platform does: shown pages and popups get renderers and a layout, and pages appear or disappear.
        public void Sync()
        {
            var chain = Chain();
            var popups = PopupNavigation.Instance.PopupStack.ToList();
            if (chain.SequenceEqual(shown) && popups.SequenceEqual(shownPopups))
                return;
            foreach (var page in chain.Concat(popups))
                Prepare(page);
            shownPopups = popups;
            foreach (var page in shown.Except(chain).Reverse())
                page.SendDisappearing();
            var added = chain.Except(shown).ToList();
            shown = chain;
            foreach (var page in added)
                page.SendAppearing();
        }

        void Prepare(Page page)
        {
            bool added = Platform(page);
            foreach (var element in page.Descendants())
                added |= Platform(element);
            if (page.Parent is Application)
            {
                if (page.Bounds.Size != Size)
                    page.Layout(new Rectangle(Point.Zero, Size));
                else if (added)
                    page.ForceLayout();
            }
        }

        // What a renderer does for an element: it enables it, and a renderer exported for its type is created and set.
        bool Platform(Element element)
        {
            if (!(element is VisualElement visual) || platformed.TryGetValue(element, out _))
                return false;
            visual.IsPlatformEnabled = true;
            object renderer = null;
            var type = Registrar.Registered.GetHandlerType(element.GetType());
            if (type != null && typeof(IVisualElementRenderer).IsAssignableFrom(type))
            {
                renderer = Activator.CreateInstance(type, AndroidStandIn.Activity);
                ((IVisualElementRenderer)renderer).SetElement(visual);
            }
            platformed.Add(element, renderer ?? element);
            return true;
        }

        public string Render()
        {
            foreach (var page in Chain().Concat(PopupNavigation.Instance.PopupStack))
                Prepare(page);
            Sync();
            text = new StringBuilder();
            indent = 0;
            Targets.Clear();
            StartedWork = false;
            foreach (var notification in AndroidStandIn.Notifications)
                Line($"notification {notification.Key}: {notification.Value}", notification.Value, () => notification.Value.ContentIntent?.Send());
            if (AndroidStandIn.Activity == null || !AndroidStandIn.Resumed)
                Line("home screen");
            else if (AndroidStandIn.Dialogs.LastOrDefault() is object dialog)
                Dialog(dialog);
            else
            {
                var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
                var app = Application.Current;
                var page = popup ?? app?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? app?.MainPage;
                if (page != null)
                    Page(page, popup != null ? "popup" : page == app.MainPage ? "page" : "modal");
            }
            return text.ToString();
        }

        void Line(string line, object item = null, Action tap = null)
        {
            text.Append(' ', indent * 2);
            if (item != null)
            {
                Targets.Add(new Target { Item = item, Tap = tap });
                text.Append('[').Append(Targets.Count).Append("] ");
            }
            text.AppendLine(line);
        }

        void Dialog(object dialog)
        {
            switch (dialog)
            {
                case AlertArguments alert:
                    Line("alert: " + alert.Title);
                    Line("  " + alert.Message);
                    Line("  buttons: " + string.Join(" | ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null)));
                    break;
                case ActionSheetArguments sheet:
                    Line("action sheet: " + sheet.Title);
                    Line("  buttons: " + string.Join(" | ", new[] { sheet.Destruction }.Concat(sheet.Buttons).Append(sheet.Cancel).Where(b => b != null)));
                    break;
                case PromptArguments prompt:
                    Line("prompt: " + prompt.Title);
                    Line("  " + prompt.Message);
                    Line($"  text ({prompt.Placeholder}): {prompt.InitialValue}");
                    Line($"  buttons: {prompt.Accept} | {prompt.Cancel}");
                    break;
            }
        }

        void Page(Page page, string kind)
        {
            if (page is TabbedPage tabs)
            {
                text.Append("tabs:");
                foreach (var child in tabs.Children)
                {
                    Targets.Add(new Target { Item = child, Tap = () => tabs.CurrentPage = child });
                    text.Append($" [{Targets.Count}] {child.Title}{(child == tabs.CurrentPage ? "*" : "")}");
                }
                text.AppendLine();
            }
            if (!(page is IPageContainer<Page>))
                Line($"{kind}: {page.GetType().Name}" + (string.IsNullOrEmpty(page.Title) ? "" : $" \"{page.Title}\""));
            foreach (var item in page.ToolbarItems)
                Line("toolbar: " + (item.Text ?? Source(item.IconImageSource)), item, () => ((IMenuItemController)item).Activate());
            if (page is IPageContainer<Page> container)
                Page(container.CurrentPage, kind);
            else
                Children(page);
        }

        void Children(Element element)
        {
            foreach (var child in element.LogicalChildren)
                View(child);
        }

        void View(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            var view = element as View;
            var taps = view?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() ?? new List<TapGestureRecognizer>();
            bool enabled = !(element is VisualElement ve) || ve.IsEnabled;
            Action none = () => { };
            Action tap = taps.Count == 0 ? null : enabled ? () => taps.ForEach(t => t.SendTapped(view)) : none;
            object item = tap != null ? element : null;
            string off = enabled ? "" : " (disabled)";
            switch (element)
            {
                case Label label:
                    var spans = label.FormattedText?.Spans;
                    var labelText = label.Text ?? (spans == null ? null : string.Concat(spans.Select(s => s.Text)));
                    if (!string.IsNullOrEmpty(labelText) || item != null)
                        Line("label: " + labelText, item, tap);
                    foreach (var span in spans ?? Enumerable.Empty<Span>())
                    {
                        var spanTaps = span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                        if (spanTaps.Count > 0)
                            Line("  link: " + span.Text, span, () => spanTaps.ForEach(t => t.SendTapped(label)));
                    }
                    return;
                case Button button:
                    Line($"button{off}: " + string.Join(" ", new[] { button.Text, button.ImageSource == null ? null : $"(image {Source(button.ImageSource)})" }.Where(t => !string.IsNullOrEmpty(t))), button, enabled ? button.SendClicked : none);
                    return;
                case ImageButton imageButton:
                    Line($"image button{off}: {Source(imageButton.Source)}", imageButton, enabled ? imageButton.SendClicked : none);
                    return;
                case Entry entry:
                    Line($"entry{off} ({entry.Placeholder}): {(entry.IsPassword ? new string('•', entry.Text?.Length ?? 0) : entry.Text)}", entry, tap);
                    return;
                case Editor editor:
                    Line($"editor{off} ({editor.Placeholder}): {editor.Text}", editor, tap);
                    return;
                case SearchBar search:
                    Line($"search{off} ({search.Placeholder}): {search.Text}", search, tap);
                    return;
                case Switch toggle:
                    Line($"switch{off}: {(toggle.IsToggled ? "on" : "off")}", toggle, tap);
                    return;
                case CheckBox check:
                    Line($"check box{off}: {(check.IsChecked ? "[x]" : "[ ]")}", check, tap);
                    return;
                case RadioButton radio:
                    Line($"radio{off}: {(radio.IsChecked ? "(o)" : "( )")}" + (radio.Content is string content ? " " + content : ""), radio, tap);
                    if (radio.Content is View radioView)
                        Nested(() => View(radioView));
                    return;
                case Picker picker:
                    Line($"picker{off} ({picker.Title}): {(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "")}", picker, tap);
                    return;
                case DatePicker date:
                    Line($"date picker{off}: {date.Date:yyyy-MM-dd}", date, tap);
                    return;
                case ChartView chart:
                    Line($"chart {chart.Chart?.GetType().Name}: " + string.Join(", ", chart.Chart?.Entries.Select(e => $"{e.Label} {e.ValueLabel ?? e.Value.ToString()}") ?? Enumerable.Empty<string>()));
                    return;
                case SKCanvasView canvas:
                    var gestures = canvas.GestureRecognizers.Select(g => g.GetType().Name.Replace("GestureRecognizer", "").ToLowerInvariant()).ToList();
                    Line($"canvas {canvas.Width:0}x{canvas.Height:0}" + (gestures.Count > 0 ? $" ({string.Join(", ", gestures)})" : ""), canvas, tap);
                    return;
                case Image image:
                    var gestured = image.GestureRecognizers.Count > 0;
                    if (image.Source != null || gestured)
                        Line("image: " + Source(image.Source) + (gestured ? $" ({string.Join(", ", image.GestureRecognizers.Select(g => g.GetType().Name.Replace("GestureRecognizer", "").ToLowerInvariant()))})" : ""), gestured ? image : null, tap);
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                        Line("busy");
                    return;
                case ProgressBar progress:
                    Line($"progress: {progress.Progress:P0}");
                    return;
                case ListView list:
                    List(list);
                    return;
            }
            if (item != null)
            {
                Line("tap:", item, tap);
                Nested(() => Children(element));
            }
            else
                Children(element);
        }

        void Nested(Action action)
        {
            indent++;
            action();
            indent--;
        }

        void List(ListView list)
        {
            if (list.IsPullToRefreshEnabled)
                Line("list (pull to refresh)" + (list.IsRefreshing ? ": refreshing" : ""), list);
            if (list.Header is View header)
                View(header);
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int i = 0; i < items.Count; i++)
            {
                int index = i;
                var cell = items[i];
                if (cell is ViewCell viewCell)
                    foreach (var element in new Element[] { viewCell.View }.Concat(viewCell.View?.Descendants() ?? Enumerable.Empty<Element>()))
                        Platform(element);
                // Android's ListView creates rows only as they scroll into view. Here every row
                // gets its renderers and the cell-appearing event on first render, however long
                // the list is. StartedWork then makes Phone.Settle render again, up to five times,
                // so that work started by those events can show.
                if (!appeared.TryGetValue(cell, out _))
                {
                    appeared.Add(cell, cell);
                    list.SendCellAppearing(cell);
                    StartedWork = true;
                }
                Line("row:", cell, () => list.NotifyRowTapped(index, cell));
                Nested(() =>
                {
                    if (cell is ViewCell vc && vc.View != null)
                        View(vc.View);
                    else if (cell is TextCell tc)
                        Line($"label: {tc.Text} {tc.Detail}");
                });
            }
            if (list.Footer is View footer)
                View(footer);
        }

        // The name of an image's source: its file, its URI, its embedded resource or its glyph.
        static string Source(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                case FontImageSource font:
                    return "glyph " + string.Concat(font.Glyph?.Select(c => ((int)c).ToString("x")) ?? Enumerable.Empty<string>());
                case StreamImageSource stream:
                    return ResourceName(stream.Stream, 3) ?? "stream";
            }
            return source?.ToString();
        }

        static string ResourceName(object target, int depth)
        {
            if (target is Delegate d)
                target = d.Target;
            if (target == null || depth == 0)
                return null;
            foreach (var field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var value = field.GetValue(target);
                var name = value as string ?? (value is Delegate ? ResourceName(value, depth - 1) : null);
                if (name != null)
                    return name;
            }
            return null;
        }
    }
}
