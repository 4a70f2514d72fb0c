// Host part of this stand-in device (no vendor type): the terminal screen. It prints what the device would show -
// a pending alert, else the top popup, else the current page - as numbered lines, and carries out the user's
// commands on them: tap N, type N text, pick N i, back, ok, cancel, quit (an empty line shows the screen again;
// it also shows again by itself when what the app shows has changed).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using SeekBar = Android.Widget.SeekBar;
using ViewGroup = Android.Views.ViewGroup;

namespace Dorviro.Host
{
    public sealed class TerminalScreen
    {
        // How often, in milliseconds, the screen looks for changes the app made by itself.
        private const int RefreshInterval = 500;

        private readonly Application _application;
        private readonly Func<IReadOnlyList<Page>> _popups;
        private readonly Action _closePopup;
        // Views made from an items view's template, one per item, kept so they keep their state between screens.
        private readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> _itemViews =
            new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        private readonly object _screenLock = new object();
        private List<Line> _lines = new List<Line>();
        private string _shownScreen;

        /// <param name="popups">The open popups, the top one last.</param>
        /// <param name="closePopup">Closes the top popup when back is not handled by it.</param>
        public TerminalScreen(Application application, Func<IReadOnlyList<Page>> popups = null, Action closePopup = null)
        {
            _application = application;
            _popups = popups;
            _closePopup = closePopup;
        }

        /// <summary>
        /// Shows the screen, then runs each command read until quit or the end of the input; a failing command
        /// is reported and the screen shown again. The app also changes what it shows by itself (a page it goes
        /// to after work in the background, an alert), so the screen is looked at every RefreshInterval and
        /// shown again when it has changed.
        /// </summary>
        public void Run(TextReader input, TextWriter output)
        {
            using (new Timer(state => Show(output, false), null, RefreshInterval, RefreshInterval))
            {
                Show(output, true);
                string commandLine;
                while ((commandLine = input.ReadLine()) != null)
                {
                    lock (_screenLock)
                    {
                        try
                        {
                            if (!Execute(commandLine))
                            {
                                return;
                            }
                        }
                        catch (Exception e)
                        {
                            output.WriteLine("! " + e.Message);
                        }
                    }

                    Show(output, true);
                }
            }
        }

        /// <summary>
        /// Reads the screen on the app's main thread, so the app does not change it meanwhile.
        /// </summary>
        public string Render()
        {
            string screen = null;
            PlatformServices.RunTurn(() => screen = RenderScreen());
            return screen;
        }

        private string RenderScreen()
        {
            _lines = new List<Line>();
            var header = RenderLines();
            var text = new StringBuilder().AppendLine("== " + header + " ==");
            for (var i = 0; i < _lines.Count; i++)
            {
                text.AppendLine($"{i + 1,3} {_lines[i].Text}");
            }

            return text.ToString();
        }

        /// <summary>
        /// Carries out one command on the lines last rendered, as one turn of the main thread; returns false for quit.
        /// </summary>
        public bool Execute(string commandLine)
        {
            var carryOn = true;
            PlatformServices.RunTurn(() => carryOn = Carry(commandLine));
            return carryOn;
        }

        private bool Carry(string commandLine)
        {
            var words = commandLine.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            switch (words.FirstOrDefault())
            {
                case null:
                    break;
                case "quit":
                    return false;
                case "back":
                    Back();
                    break;
                case "ok" when HeadlessPlatform.PendingAlert is AlertArguments alert:
                    HeadlessPlatform.AnswerAlert(alert.Accept != null);
                    break;
                case "cancel" when HeadlessPlatform.PendingAlert is AlertArguments:
                    HeadlessPlatform.AnswerAlert(false);
                    break;
                case "tap" when words.Length == 2:
                    (LineAt(words[1]).Tap ?? throw new InvalidOperationException("Nothing to tap there"))();
                    break;
                case "type" when words.Length >= 2:
                    (LineAt(words[1]).Type ?? throw new InvalidOperationException("Nothing to type into there"))(
                        words.Length == 3 ? words[2] : string.Empty);
                    break;
                case "pick" when words.Length == 3:
                    (LineAt(words[1]).Pick ?? throw new InvalidOperationException("Nothing to pick there"))(
                        int.Parse(words[2], CultureInfo.InvariantCulture));
                    break;
                default:
                    throw new ArgumentException("Commands: tap N, type N text, pick N i, back, ok, cancel, quit");
            }

            return true;
        }

        /// <summary>
        /// Writes the screen when asked to or when it has changed. A look taken while the app is still changing
        /// its pages may fail; the next one shows them.
        /// </summary>
        private void Show(TextWriter output, bool always)
        {
            lock (_screenLock)
            {
                string screen;
                try
                {
                    screen = Render();
                }
                catch (Exception) when (!always)
                {
                    return;
                }

                if (always || screen != _shownScreen)
                {
                    output.Write(screen);
                }

                _shownScreen = screen;
            }
        }

        private Line LineAt(string number)
        {
            var index = int.Parse(number, CultureInfo.InvariantCulture) - 1;
            return index >= 0 && index < _lines.Count ? _lines[index] : throw new ArgumentException("No line " + number);
        }

        /// <summary>
        /// Back goes to the top popup, else the top modal page (closed when it does not handle back), else the
        /// main page, which pops its navigation stack.
        /// </summary>
        private void Back()
        {
            var popups = _popups?.Invoke();
            var modalStack = _application.NavigationProxy.ModalStack;
            if (popups?.Count > 0)
            {
                if (!popups[popups.Count - 1].SendBackButtonPressed())
                {
                    _closePopup?.Invoke();
                }
            }
            else if (modalStack.Count > 0)
            {
                if (!modalStack[modalStack.Count - 1].SendBackButtonPressed())
                {
                    _application.NavigationProxy.PopModalAsync();
                }
            }
            else
            {
                _application.MainPage?.SendBackButtonPressed();
            }
        }

        private string RenderLines()
        {
            switch (HeadlessPlatform.PendingAlert)
            {
                case AlertArguments alert:
                    Add(alert.Message);
                    Add("ok: " + (alert.Accept ?? alert.Cancel));
                    if (alert.Accept != null)
                    {
                        Add("cancel: " + alert.Cancel);
                    }

                    return "Alert: " + alert.Title;
            }

            var popups = _popups?.Invoke();
            if (popups?.Count > 0)
            {
                Walk(popups[popups.Count - 1], false);
                return "Popup";
            }

            var modalStack = _application.NavigationProxy.ModalStack;
            var page = modalStack.Count > 0 ? modalStack[modalStack.Count - 1] : _application.MainPage;
            while (page is IPageContainer<Page> container)
            {
                if (page is MultiPage<Page> multiPage)
                {
                    foreach (var child in multiPage.Children)
                    {
                        Add($"tab {(string.IsNullOrEmpty(child.Title) ? (child.IconImageSource as FileImageSource)?.File : child.Title)}" + (child == multiPage.CurrentPage ? " *" : string.Empty),
                            tap: () => multiPage.CurrentPage = child);
                    }
                }

                page = container.CurrentPage;
            }

            if (page == null)
            {
                return "(no page)";
            }

            foreach (var item in page.ToolbarItems)
            {
                Add($"[{item.Text ?? (item.IconImageSource as FileImageSource)?.File}]", tap: ((IMenuItemController)item).Activate);
            }

            Walk(page, false);
            return (page.Title ?? page.GetType().Name) + (page.IsBusy ? " (busy)" : string.Empty);
        }

        /// <summary>
        /// Lists a visible element and what it holds. Inside something tappable (a tappable view, a list row)
        /// plain text is already in that line, so only the controls are listed.
        /// </summary>
        private void Walk(Element element, bool inTappable)
        {
            if (element is VisualElement visualElement && !visualElement.IsVisible)
            {
                return;
            }

            var tappable = Describe(element, inTappable);
            if (element is ListView listView)
            {
                var cells = ((ITemplatedItemsView<Cell>)listView).TemplatedItems;
                for (var i = 0; i < cells.Count; i++)
                {
                    var index = i;
                    var cell = cells[i];
                    var view = (cell as ViewCell)?.View;
                    Add("- " + TextOf(view), tap: () => listView.NotifyRowTapped(index, cell));
                    if (view != null)
                    {
                        Walk(view, true);
                    }
                }
            }
            else if (element is ItemsView itemsView)
            {
                var views = _itemViews.GetOrCreateValue(itemsView);
                foreach (var item in itemsView.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
                {
                    if (!views.TryGetValue(item, out var view))
                    {
                        view = itemsView.ItemTemplate?.CreateContent() as View;
                        if (view != null)
                        {
                            view.BindingContext = item;
                            view.Parent = itemsView;
                        }

                        views[item] = view;
                    }

                    Action select = null;
                    if (itemsView is CarouselView carousel)
                    {
                        select = () => carousel.CurrentItem = item;
                    }

                    Add("- " + (view != null ? TextOf(view) : item.ToString()), tap: select);
                    if (view != null)
                    {
                        Walk(view, true);
                    }
                }
            }
            else
            {
                foreach (var child in element.LogicalChildren.ToList())
                {
                    Walk(child, inTappable || tappable);
                }
            }
        }

        /// <summary>
        /// Adds the element's own line, if it has one; returns true when the line is a tappable one.
        /// </summary>
        private bool Describe(Element element, bool inTappable)
        {
            var type = element.GetType();
            var seekBar = (element is VisualElement visualElement ? HeadlessPlatform.GetRenderer(visualElement) as ViewGroup : null)
                ?.Children.OfType<SeekBar>().FirstOrDefault();
            var toggle = PropertyOf(type, "IsToggled") ?? PropertyOf(type, "IsChecked");
            var selectedIndex = PropertyOf(type, "SelectedIndex");
            var value = PropertyOf(type, "Value");
            var clicked = type.GetMethod("SendClicked", Type.EmptyTypes);
            var command = PropertyOf(type, "Command")?.GetValue(element) as ICommand;
            var taps = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();

            switch (element)
            {
                case Label label when !(taps?.Count > 0):
                    if (!inTappable && !string.IsNullOrWhiteSpace(TextOf(label)))
                    {
                        Add(TextOf(label));
                    }

                    return false;
                case InputView input:
                    // Typing goes into the field and leaves it, as the user does when moving on; an error the
                    // field shows (HasError, ErrorText) follows its text.
                    var error = PropertyOf(type, "HasError")?.GetValue(input) is true ? " ! " + PropertyOf(type, "ErrorText")?.GetValue(input) : string.Empty;
                    Add($"{input.Placeholder}: {input.Text}_{error}", type: text =>
                    {
                        input.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                        input.Text = text;
                        (input as Entry)?.SendCompleted();
                        input.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                    });
                    return false;
                case DatePicker datePicker:
                    Add($"date: {datePicker.Date:d}_", type: text => datePicker.Date = DateTime.Parse(text, CultureInfo.CurrentCulture));
                    return false;
                case TimePicker timePicker:
                    Add($"time: {timePicker.Time}_", type: text => timePicker.Time = TimeSpan.Parse(text, CultureInfo.CurrentCulture));
                    return false;
                case ProgressBar progressBar:
                    Add($"progress: {progressBar.Progress:P0}");
                    return false;
                case ActivityIndicator activityIndicator:
                    if (activityIndicator.IsRunning)
                    {
                        Add("(working...)");
                    }

                    return false;
            }

            if (seekBar != null)
            {
                Add($"slider: {seekBar.Progress} (0..{seekBar.Max})", pick: i => seekBar.Progress = i);
            }
            else if (toggle?.PropertyType == typeof(bool) && toggle.CanWrite)
            {
                var on = (bool)toggle.GetValue(element);
                Add($"[{(on ? "x" : " ")}] {TextOf(element) ?? type.Name}", tap: () => toggle.SetValue(element, !on));
                return true;
            }
            else if (PropertyOf(type, "Pins")?.GetValue(element) is IEnumerable pins)
            {
                // A map: its pins by label.
                Add($"map: {string.Join(", ", pins.Cast<object>().Select(pin => PropertyOf(pin.GetType(), "Label")?.GetValue(pin)))}");
            }
            else if (PropertyOf(type, "DataSource")?.GetValue(element) is IEnumerable source && PropertyOf(type, "SelectedItem") is PropertyInfo selectedItem)
            {
                // A combo box: its items shown through DisplayMemberPath, the pick sets the selected item.
                var items = source.Cast<object>().ToList();
                var member = PropertyOf(type, "DisplayMemberPath")?.GetValue(element) as string;
                var selected = selectedItem.GetValue(element);
                var choices = items.Select((item, i) => $"{i}:{(string.IsNullOrEmpty(member) ? ItemText(item) : PropertyOf(item.GetType(), member)?.GetValue(item))}" + (Equals(item, selected) ? "*" : string.Empty));
                Add($"{PropertyOf(type, "Placeholder")?.GetValue(element)} [{string.Join(" ", choices)}]", pick: i => selectedItem.SetValue(element, items[i]));
            }
            else if (selectedIndex?.PropertyType == typeof(int) && selectedIndex.CanWrite)
            {
                var items = (PropertyOf(type, "Items")?.GetValue(element) ?? PropertyOf(type, "ItemsSource")?.GetValue(element)) as IEnumerable;
                var selected = (int)selectedIndex.GetValue(element);
                var choices = items?.Cast<object>().Select((item, i) => $"{i}:{ItemText(item)}" + (i == selected ? "*" : string.Empty));
                Add($"{(element as Picker)?.Title} [{string.Join(" ", choices ?? Enumerable.Empty<string>())}]",
                    pick: i => selectedIndex.SetValue(element, i));
            }
            else if (value?.PropertyType == typeof(double) && value.CanWrite)
            {
                Add($"value: {value.GetValue(element)}", pick: i => value.SetValue(element, (double)i));
            }
            else if (clicked != null || command != null || taps?.Count > 0)
            {
                var parameter = PropertyOf(type, "CommandParameter")?.GetValue(element);
                Add($"[{TextOf(element)}]", tap: () =>
                {
                    if (clicked != null)
                    {
                        clicked.Invoke(element, null);
                    }
                    else if (command?.CanExecute(parameter) == true)
                    {
                        command.Execute(parameter);
                    }

                    taps?.ForEach(tap => tap.SendTapped((View)element));
                });
                return true;
            }

            return false;
        }

        /// <summary>
        /// An element's own Text, else the text of the labels it holds.
        /// </summary>
        private static string TextOf(Element element)
        {
            if (element is Label label)
            {
                return label.FormattedText?.ToString() ?? label.Text;
            }

            if (element == null)
            {
                return null;
            }

            var text = PropertyOf(element.GetType(), "Text")?.GetValue(element) as string;
            if (!string.IsNullOrEmpty(text))
            {
                return text;
            }

            var labels = string.Join(" | ", element.Descendants().OfType<Label>().Where(l => l.IsVisible)
                .Select(TextOf).Where(t => !string.IsNullOrWhiteSpace(t)));
            return labels.Length > 0 ? labels : null;
        }

        private static string ItemText(object item)
        {
            return (item == null ? null : PropertyOf(item.GetType(), "Text")?.GetValue(item) as string) ?? item?.ToString();
        }

        /// <summary>
        /// The most derived public property of that name (a derived control may hide its base's).
        /// </summary>
        private static PropertyInfo PropertyOf(Type type, string name)
        {
            return type.GetProperties().FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
        }

        private void Add(string text, Action tap = null, Action<string> type = null, Action<int> pick = null)
        {
            _lines.Add(new Line { Text = text, Tap = tap, Type = type, Pick = pick });
        }

        private sealed class Line
        {
            public string Text;
            public Action Tap;
            public Action<string> Type;
            public Action<int> Pick;
        }
    }
}
