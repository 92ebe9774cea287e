/*
 * Turns the current Forms page into numbered text and runs commands against those numbers. Render
 * walks the page's logical tree, giving each tappable or typable element an action number and each
 * list item a row number. Execute resolves "tap", "type" and "scan" against the action list and
 * "row" against the row list. Render clears both lists, so the numbers hold only for the latest
 * Render, and Execute must follow the Render whose output the user read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.OpAssist.Shared;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace Dalnolia.Mobile.Host
{
    using FormsHost = Dalnolia.Mobile.Headless.FormsHost;

    /// <summary>
    ///     The phone's screen as text: the current page's title, labels, entries, buttons and list rows, and
    ///     the commands that tap, type, pick a row, go back and scan a picture on it.
    /// </summary>
    public class Screen
    {
        /// <summary>
        /// Targets in the order their numbers were printed, so action N is _actions[N-1]. It holds
        /// tabs, toolbar items, the HomeIcon sentinel, entries, editors, buttons, scanners and
        /// tappable labels or views.
        /// </summary>
        private readonly List<object> _actions = new List<object>();
        /// <summary>
        /// Each list item printed, paired with its ListView, so that "row N" can select it later.
        /// </summary>
        private readonly List<(ListView List, object Item)> _rows = new List<(ListView, object)>();

        public const string Help =
            "commands: tap N | type N text | row N | back | scan N picture-file | answer text | quit";

        /// <summary>Renders the current page; must run on the UI thread.</summary>
        public string Render()
        {
            // Both lists are cleared first, so numbering restarts at 1 on each render.
            _actions.Clear();
            _rows.Clear();
            var page = FormsHost.CurrentPage;
            var text = new StringBuilder();
            if (page == null)
                return "(no page)";

            // As the Android page renderer does, the toolbar shows the view model's title.
            text.AppendLine($"== {Title(page)} ==");
            // On a tabbed page each tab becomes an action, and the current tab is starred; Tap
            // switches to a tab that is tapped.
            if (page.Parent is TabbedPage tabs)
                text.AppendLine("tabs: " + string.Join(" | ", tabs.Children.Select(t => Action(t, (t == page ? "*" : "") + Title(t)))));
            // A toolbar item with null text is labelled "menu".
            foreach (var item in page.ToolbarItems)
                text.AppendLine(Action(item, item.Text ?? "menu"));
            // The Android page renderer shows a home icon on pages marked "ShowHomeIcon".
            if ((page.Parent is TabbedPage ? page.Parent.StyleId : page.StyleId) == "ShowHomeIcon" || page.StyleId == "ShowHomeIcon")
                text.AppendLine(Action(HomeIcon, "Home"));
            Walk(page, text, "");
            // Each unanswered alert lists its Accept, Cancel, Destruction and extra buttons, with
            // nulls and repeats removed; "answer" replies to the first of these alerts.
            foreach (var alert in FormsHost.Alerts.Where(a => !a.IsAnswered))
                text.AppendLine($"<dialog> {alert.Title}: {alert.Message} [{string.Join(" / ", new[] { alert.Accept, alert.Cancel, alert.Destruction }.Concat(alert.Buttons ?? new string[0]).Where(b => b != null).Distinct())}]");
            return text.ToString();
        }

        /// <summary>
        /// The view model's Title takes precedence; a page without a BaseViewModel context, or with
        /// a null title, falls back to Page.Title.
        /// </summary>
        private static string Title(Page page) => (page.BindingContext as BaseViewModel)?.Title ?? page.Title;

        private string Action(object target, string label)
        {
            _actions.Add(target);
            // Numbers are 1-based: the first action added prints as (1).
            return $"({_actions.Count}) {label}";
        }

        private void Walk(Element element, StringBuilder text, string indent)
        {
            // A hidden element and everything under it are skipped, so none of them gets a number.
            if (element is VisualElement visual && !visual.IsVisible)
                return;

            switch (element)
            {
                // A label with plain or formatted text is printed, with a number only when it has
                // gesture recognisers, and its children are not walked. An empty label falls
                // through to the tap case and the walk of its children.
                case Label label when !string.IsNullOrWhiteSpace(label.Text ?? label.FormattedText?.ToString()):
                    var caption = label.Text ?? label.FormattedText.ToString();
                    text.AppendLine(indent + (label.GestureRecognizers.Any() ? Action(label, caption) : caption));
                    return;
                case Entry entry:
                    text.AppendLine(indent + Action(entry, $"[{entry.Placeholder}: {entry.Text}]"));
                    return;
                case Editor editor:
                    text.AppendLine(indent + Action(editor, $"[{editor.Placeholder}: {editor.Text}]"));
                    return;
                // Disabled buttons are not printed at all, so they cannot be tapped by number.
                case Button button:
                    if (button.IsEnabled)
                        text.AppendLine(indent + Action(button, $"<{button.Text}>"));
                    return;
                // A stopped indicator prints nothing.
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                        text.AppendLine(indent + "(working...)");
                    return;
                case ZXingScannerView scanner:
                    text.AppendLine(indent + Action(scanner, "[camera: scan a picture]"));
                    return;
                case ListView list:
                    // A header or footer that is not an Element, such as a plain string, is not
                    // printed.
                    if (list.Header is Element header)
                        Walk(header, text, indent);
                    // A snapshot: each row shown counts as appearing, as on a phone, and may load more rows.
                    foreach (var item in (list.ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>())
                    {
                        // Row numbers run across all lists on the page, so a second list continues
                        // from the last row of the first.
                        _rows.Add((list, item));
                        // A DataTemplateSelector picks a template for each item; otherwise the
                        // list's single template is used.
                        var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
                        var row = new StringBuilder();
                        // Only ViewCell templates are walked; any other cell, or no template,
                        // prints the item's ToString.
                        if (template?.CreateContent() is ViewCell cell)
                        {
                            // The cell is parented to the list and bound to the item so its
                            // bindings resolve before its view is walked; tappable elements inside
                            // the row also get action numbers.
                            cell.Parent = list;
                            cell.BindingContext = item;
                            Walk(cell.View, row, "");
                        }
                        else
                            row.Append(item);
                        // ItemAppearing handlers receive the item through this TextCell's
                        // BindingContext.
                        list.SendCellAppearing(new TextCell { BindingContext = item });
                        // The row's lines are joined with " · " into one line, and empty lines are
                        // dropped.
                        text.AppendLine($"{indent}row {_rows.Count}: " + string.Join(" · ", row.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries)));
                    }
                    if (list.Footer is Element footer)
                        Walk(footer, text, indent);
                    return;
                // Any other view with a tap recogniser gets an action number labelled with its
                // type name, and its children are still walked because the case breaks rather than
                // returns.
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    text.AppendLine(indent + Action(view, $"<{view.GetType().Name}>"));
                    break;
            }

            // Layouts, pages and any unmatched element reach this point, and their logical
            // children are walked in order with the same indent.
            foreach (var child in ((IElementController)element).LogicalChildren)
                Walk(child, text, indent);
        }

        /// <summary>Carries out one command; must run on the UI thread. Returns a message for the user, or null.</summary>
        public async Task<string> Execute(string command)
        {
            // The command splits into at most three parts: the verb, the number and the rest, so
            // "type 2 hello world" keeps "hello world" whole.
            var parts = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return null;

            switch (parts[0])
            {
                // A number outside 1 to the action count makes Target null, so the case fails and
                // the help is printed.
                case "tap" when Target(parts) is object target:
                    Tap(target);
                    return null;
                // The text replaces the input's content, and an Entry also raises Completed, as
                // when the user presses return.
                case "type" when Target(parts) is InputView input && parts.Length == 3:
                    input.Text = parts[2];
                    if (input is Entry entry)
                        entry.SendCompleted();
                    return null;
                // "type N" with no text clears the input.
                case "type" when Target(parts) is InputView input:
                    input.Text = "";
                    return null;
                // Selects the item and raises the row tap with the item's index in the current
                // ItemsSource; the group index is always 0.
                case "row" when int.TryParse(parts.ElementAtOrDefault(1), out var n) && n >= 1 && n <= _rows.Count:
                    var (list, item) = _rows[n - 1];
                    list.SelectedItem = item;
                    ((IListViewController)list).NotifyRowTapped(0, ((IEnumerable)list.ItemsSource).Cast<object>().ToList().IndexOf(item), null);
                    return null;
                case "back":
                    // The page's own back handling goes first, and the page is popped only when
                    // that does not handle it.
                    if (!FormsHost.CurrentPage.SendBackButtonPressed())
                        await FormsHost.CurrentPage.Navigation.PopAsync();
                    return null;
                // The picture path is everything after the number, trimmed.
                case "scan" when Target(parts) is ZXingScannerView scanner && parts.Length == 3:
                    var result = scanner.ScanFile(parts[2].Trim());
                    return result == null ? "nothing read in that picture" : $"read: {result.Text}";
                // The reply goes to the first unanswered alert, which is the first one Render
                // listed.
                case "answer" when parts.Length > 1:
                    var alert = FormsHost.Alerts.FirstOrDefault(a => !a.IsAnswered);
                    if (alert == null)
                        return "no dialog is open";
                    // "answer Sim" sends "Sim"; "answer a b c" is split into "a" and "b c" and
                    // joined back into "a b c".
                    var answer = string.Join(" ", parts.Skip(1));
                    alert.Answer(answer);
                    return null;
                // Unknown commands, and known ones whose number or text does not fit, print the
                // help.
                default:
                    return Help;
            }
        }

        /// <summary>
        /// A sentinel placed in _actions for the home icon; Tap recognises it by reference.
        /// </summary>
        private static readonly object HomeIcon = new object();

        /// <summary>
        /// Maps a 1-based number to its action; a non-number or an out-of-range number gives null.
        /// </summary>
        private object Target(string[] parts) =>
            int.TryParse(parts.ElementAtOrDefault(1), out var n) && n >= 1 && n <= _actions.Count ? _actions[n - 1] : null;

        /// <summary>
        /// Case order matters: Button comes before View, so a button gets its click rather than its
        /// tap recognisers, and the home sentinel is checked before the type cases. Entries, labels
        /// and scanners fall into the View case and only fire their tap recognisers.
        /// </summary>
        private static void Tap(object target)
        {
            switch (target)
            {
                case Button button:
                    button.SendClicked();
                    break;
                case ToolbarItem item:
                    ((IMenuItemController)item).Activate();
                    break;
                // The home task is not awaited, so Tap returns before Home is shown.
                case object home when home == HomeIcon:
                    IoCContainer.Instance.Resolve<IHomeSharedService>().OpenHomeOpAssistAsync();
                    break;
                // Tabs numbered by Render land here, and setting CurrentPage switches to that tab.
                case Page tab when tab.Parent is TabbedPage tabs:
                    tabs.CurrentPage = tab;
                    break;
                case View view:
                    // Every tap recogniser on the view fires, in order.
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                        tap.SendTapped(view);
                    break;
            }
        }
    }
}
