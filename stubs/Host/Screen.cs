// Stand-in for the Android device's display and touch: the visible page as numbered text lines, and input delivered as the renderers deliver it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using FFImageLoading.Forms;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;

namespace CyroTix.Host
{
    public sealed partial class AppHost
    {
        sealed class Item { public string Line; public object Target; }
        sealed class Row { public ListView List; public Cell Cell; public int Group, Index; }
        sealed class Reply { public object Dialog; public object Value; }

        /// <summary>
        /// IsFocused is read-only, so its key is fetched by reflection in order to set focus the
        /// way a renderer does, through SetValueFromRenderer.
        /// </summary>
        static readonly BindablePropertyKey IsFocusedKey = (BindablePropertyKey)typeof(VisualElement)
            .GetField("IsFocusedPropertyKey", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        List<Item> items = new List<Item>();
        readonly ConditionalWeakTable<object, object> seen = new ConditionalWeakTable<object, object>();
        readonly List<Action> toAppear = new List<Action>();
        StringBuilder screen;
        VisualElement focused;
        string promptText;

        string Render(out bool appeared)
        {
            items = new List<Item>();
            screen = new StringBuilder();
            var chain = VisibleChain();
            if (chain.Count == 0) screen.AppendLine("== (no page)");
            else ShowPage(chain[0], dialogs.Count == 0);
            // Only the first dialog is shown; later ones wait in order until it is answered.
            if (dialogs.Count > 0) ShowDialog(dialogs[0]);
            appeared = toAppear.Count > 0;
            foreach (var a in toAppear.ToList()) a();
            toAppear.Clear();
            return screen.ToString();
        }

        void Add(string kind, string text, object target, int indent = 0)
        {
            var line = (kind + (string.IsNullOrEmpty(text) ? "" : ": " + text.Replace("\r\n", " ").Replace('\n', ' '))).TrimEnd();
            items.Add(new Item { Line = line, Target = target });
            screen.Append(new string(' ', indent)).Append('[').Append(items.Count).Append("] ").AppendLine(line);
        }

        void ShowPage(Page page, bool elements)
        {
            if (page is NavigationPage n) { ShowPage(n.CurrentPage, elements); return; }
            if (page is MasterDetailPage m)
            {
                ShowPage(m.Detail, elements);
                if (m.IsPresented) { screen.AppendLine("-- menu"); ShowPage(m.Master, elements); }
                return;
            }
            if (page == null) return;
            screen.AppendLine("== " + (string.IsNullOrWhiteSpace(page.Title) ? "" : page.Title + " ") + "(" + page.GetType().Name + ")" + (page.IsBusy ? " busy" : ""));
            if (!elements) return;
            for (Element p = page; p is Page; p = p.Parent)
                foreach (var t in ((Page)p).ToolbarItems)
                    Add("toolbar", t.Text ?? t.Name ?? (t.IconImageSource as FileImageSource)?.File, t);
            foreach (var c in ((IElementController)page).LogicalChildren) Walk(c, false, 0);
        }

        void ShowDialog(object dialog)
        {
            switch (dialog)
            {
                case AlertArguments a:
                    screen.AppendLine("-- alert: " + a.Title);
                    if (!string.IsNullOrEmpty(a.Message)) screen.AppendLine("   " + a.Message.Replace("\n", "\n   "));
                    if (a.Accept != null) Add("button", a.Accept, new Reply { Dialog = a, Value = true });
                    Add("button", a.Cancel, new Reply { Dialog = a, Value = false });
                    break;
                case ActionSheetArguments s:
                    screen.AppendLine("-- choose: " + s.Title);
                    foreach (var b in s.Buttons.Where(b => b != null)) Add("button", b, new Reply { Dialog = s, Value = b });
                    if (s.Destruction != null) Add("button", s.Destruction, new Reply { Dialog = s, Value = s.Destruction });
                    if (s.Cancel != null) Add("button", s.Cancel, new Reply { Dialog = s, Value = s.Cancel });
                    break;
                case PromptArguments p:
                    screen.AppendLine("-- prompt: " + p.Title);
                    if (!string.IsNullOrEmpty(p.Message)) screen.AppendLine("   " + p.Message);
                    Add("entry", Bracket(p.Placeholder) + promptText, p);
                    Add("button", p.Accept, new Reply { Dialog = p, Value = true });
                    Add("button", p.Cancel, new Reply { Dialog = p, Value = false });
                    break;
            }
        }

        static string Bracket(string s) => string.IsNullOrEmpty(s) ? "" : "[" + s + "] ";
        static string FileOf(ImageSource s) => (s as FileImageSource)?.File;
        static string LabelText(Label l) => l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text;

        // The visible labels' texts under an element, in visual-tree order.
        static IEnumerable<string> Texts(Element e)
        {
            if (e is VisualElement v && !v.IsVisible) yield break;
            if (e is Label l && !string.IsNullOrEmpty(LabelText(l))) yield return LabelText(l);
            else if (e is Button b && !string.IsNullOrEmpty(b.Text)) yield return b.Text;
            foreach (var c in ((IElementController)e).LogicalChildren)
                foreach (var t in Texts(c)) yield return t;
        }

        // Elements in visual-tree order; inside list rows (inRow) only what takes input.
        void Walk(Element e, bool inRow, int indent)
        {
            if (e is VisualElement ve)
            {
                if (!ve.IsVisible) return;
                // Focus requests from the app are answered by this host, which takes the place of
                // the native view.
                if (!seen.TryGetValue(ve, out _)) { seen.Add(ve, null); ve.FocusChangeRequested += OnFocusRequested; }
            }
            bool tap = e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
            string tapMark = tap ? " (tap)" : "";
            switch (e)
            {
                case Label l:
                    if (tap || (!inRow && !string.IsNullOrEmpty(LabelText(l)))) Add("label" + tapMark, LabelText(l), l, indent);
                    return;
                case Button b:
                    Add("button" + (b.IsEnabled ? "" : " (disabled)"), b.Text ?? FileOf(b.ImageSource), b, indent);
                    return;
                case Entry en:
                    Add(en.IsPassword ? "password" : "entry", Bracket(en.Placeholder) + (en.IsPassword ? new string('*', en.Text?.Length ?? 0) : en.Text), en, indent);
                    return;
                case Editor ed:
                    Add("editor", Bracket(ed.Placeholder) + ed.Text, ed, indent);
                    return;
                case SearchBar sb:
                    Add("search", Bracket(sb.Placeholder) + sb.Text, sb, indent);
                    return;
                case Picker p:
                    var choices = string.Join(" | ", p.Items);
                    // The count shows SelectedIndex + 1 over the item count, so nothing chosen
                    // reads (0/5) with five items; choices longer than 200 characters in all are
                    // left out.
                    Add("picker", Bracket(p.Title) + (p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] + " " : "") +
                        "(" + (p.SelectedIndex + 1) + "/" + p.Items.Count + ")" + (choices.Length <= 200 ? " {" + choices + "}" : ""), p, indent);
                    return;
                case Switch s:
                    Add("switch", s.IsToggled ? "on" : "off", s, indent);
                    return;
                case DatePicker d:
                    Add("date", d.Date.ToString("yyyy-MM-dd"), d, indent);
                    return;
                case TimePicker t:
                    Add("time", t.Time.ToString(@"hh\:mm"), t, indent);
                    return;
                case ActivityIndicator a:
                    if (a.IsRunning) Add("busy", "", a, indent);
                    return;
                case ListView lv:
                    ShowList(lv, indent);
                    return;
                case Image i:
                    // A shown image is loaded as the renderer loads it: a stream source's stream is read once.
                    if (i.Source is StreamImageSource st && !seen.TryGetValue(st, out _)) { seen.Add(st, null); st.Stream?.Invoke(default).Result?.Dispose(); }
                    if (tap) Add("image (tap)", FileOf(i.Source), i, indent);
                    return;
                case CachedImage ci:
                    if (tap) Add("image (tap)", FileOf(ci.Source), ci, indent);
                    return;
                case Map map:
                    Add("map" + (map.VisibleRegion != null ? ": " + map.VisibleRegion.Center.Latitude.ToString(CultureInfo.InvariantCulture) + "," + map.VisibleRegion.Center.Longitude.ToString(CultureInfo.InvariantCulture) : ""), null, map, indent);
                    foreach (var pin in map.Pins) Add("pin", pin.Label + (string.IsNullOrEmpty(pin.Address) ? "" : " | " + pin.Address), null, indent + 2);
                    return;
                case RadCalendar cal:
                    Add("calendar", cal.DisplayDate.ToString("yyyy-MM") + (cal.SelectedDate.HasValue ? " selected " + cal.SelectedDate.Value.ToString("yyyy-MM-dd") : ""), cal, indent);
                    foreach (var ap in cal.AppointmentsSource ?? Enumerable.Empty<IAppointment>())
                        Add("appointment", ap.StartDate.ToString("yyyy-MM-dd HH:mm") + " " + ap.Title, null, indent + 2);
                    return;
                case WebView w:
                    Add("web", (w.Source as UrlWebViewSource)?.Url, w, indent);
                    return;
                case CarouselView cv:
                    Add("carousel", (cv.ItemsSource?.Cast<object>().Count() ?? 0) + " items", cv, indent);
                    return;
                case Syncfusion.SfChart.XForms.SfChart ch:
                    Add("chart", string.Join(" | ", ch.Series.Select(x => x.Label)), ch, indent);
                    return;
            }
            if (tap) Add("tap", string.Join(" | ", Texts(e)), e, indent);
            foreach (var c in ((IElementController)e).LogicalChildren) Walk(c, inRow, indent);
        }

        void ShowList(ListView lv, int indent)
        {
            var templated = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
            var ctl = (IListViewController)lv;
            Add("list" + (lv.IsPullToRefreshEnabled ? " (refresh)" : ""), lv.IsRefreshing ? "refreshing" : "", lv, indent);
            if (ctl.HeaderElement != null) Walk(ctl.HeaderElement, false, indent + 2);
            if (lv.IsGroupingEnabled)
            {
                for (int g = 0; g < templated.Count; g++)
                {
                    var group = templated.GetGroup(g);
                    Add("header", CellText(group.HeaderContent), null, indent + 2);
                    for (int i = 0; i < group.Count; i++) ShowRow(lv, group[i], g, i, indent + 2);
                }
            }
            else
                for (int i = 0; i < templated.Count; i++) ShowRow(lv, templated[i], -1, i, indent + 2);
            if (ctl.FooterElement != null) Walk(ctl.FooterElement, false, indent + 2);
        }

        void ShowRow(ListView lv, Cell cell, int group, int index, int indent)
        {
            if (cell is ViewCell vc && vc.View != null && !vc.View.IsVisible) return;
            Add("row", CellText(cell), new Row { List = lv, Cell = cell, Group = group, Index = index }, indent);
            if (cell is ViewCell v && v.View != null) Walk(v.View, true, indent + 2);
            if (!seen.TryGetValue(cell, out _))
            {
                seen.Add(cell, null);
                // A row counts as appearing the first time it is listed, after the screen is
                // drawn; every row is listed whatever the screen's height, whereas a device shows
                // only the rows that fit.
                toAppear.Add(() => { cell.SendAppearing(); ((IListViewController)lv).SendCellAppearing(cell); });
            }
        }

        static string CellText(Cell cell)
        {
            switch (cell)
            {
                case TextCell t: return string.Join(" | ", new[] { t.Text, t.Detail }.Where(s => !string.IsNullOrEmpty(s)));
                case ViewCell v when v.View != null: return string.Join(" | ", Texts(v.View));
                default: return "";
            }
        }

        void OnFocusRequested(object sender, VisualElement.FocusRequestArgs e)
        {
            SetFocus(e.Focus ? (VisualElement)sender : null);
            // Every focus request is reported as granted.
            e.Result = true;
        }

        void SetFocus(VisualElement element)
        {
            if (focused == element) return;
            var old = focused;
            focused = element;
            if (old != null) ((IElementController)old).SetValueFromRenderer(IsFocusedKey, false);
            if (element != null) ((IElementController)element).SetValueFromRenderer(IsFocusedKey, true);
        }

        // Runs one command on the main thread; returns a message when it cannot be done.
        string Execute(string command)
        {
            // The command splits into at most three parts, so text after N keeps its spaces: type
            // 3 hello world gives verb type, N 3 and text hello world.
            var parts = command.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            string verb = parts[0], arg = parts.Length > 2 ? parts[2] : "";
            switch (verb)
            {
                case "screen": return null;
                case "back": Back(); return null;
                case "menu":
                    var md = VisibleChain().OfType<MasterDetailPage>().LastOrDefault();
                    if (md == null) return "? no menu on this page";
                    ((IElementController)md).SetValueFromRenderer(MasterDetailPage.IsPresentedProperty, !md.IsPresented);
                    return null;
            }
            if (parts.Length < 2 || !int.TryParse(parts[1], out int n) || n < 1 || n > items.Count) return "? usage: " + verb + " N (1.." + items.Count + ")";
            var target = items[n - 1].Target;
            switch (verb)
            {
                case "tap": return Tap(target);
                case "type": return Type(target, arg);
                case "done":
                    if (target is Entry en) en.SendCompleted();
                    else if (target is Editor ed) ed.SendCompleted();
                    else if (target is SearchBar sb) sb.OnSearchButtonPressed();
                    else return "? " + n + " takes no typing";
                    return null;
                case "pick": return Pick(target, arg);
                case "toggle":
                    if (!(target is Switch s)) return "? " + n + " is no switch";
                    ((IElementController)s).SetValueFromRenderer(Switch.IsToggledProperty, !s.IsToggled);
                    return null;
                case "date": case "time": return SetDate(target, arg);
                case "refresh":
                    if (!(target is ListView lv) || !lv.IsPullToRefreshEnabled) return "? " + n + " cannot be pulled to refresh";
                    ((IListViewController)lv).SendRefreshing();
                    return null;
                case "scroll":
                    if (!(target is ListView sl)) return "? " + n + " is no list";
                    // Scrolling through the list again shows each of its rows again.
                    foreach (var cell in ((ITemplatedItemsView<Cell>)sl).TemplatedItems) ((IListViewController)sl).SendCellAppearing(cell);
                    return null;
                default: return "? unknown command " + verb;
            }
        }

        void Back()
        {
            if (dialogs.Count > 0) { Answer(dialogs[0], null); return; }
            var main = Application.Current?.MainPage;
            if (main == null) return;
            var modal = main.Navigation.ModalStack.LastOrDefault();
            if ((modal ?? main).SendBackButtonPressed()) return;
            // When neither the page nor a modal handles back and no modal is open, the app keeps
            // running with only a device line, whereas on Android the activity would leave the
            // screen.
            if (modal != null) main.Navigation.PopModalAsync();
            else Show("[device] back: the app leaves the screen");
        }

        void Answer(object dialog, object value)
        {
            dialogs.Remove(dialog);
            switch (dialog)
            {
                // Back answers with null, so an alert gives false, an action sheet gives its
                // Cancel text and a prompt gives null.
                case AlertArguments a: a.SetResult(value is bool b && b); break;
                case ActionSheetArguments s: s.SetResult(value as string ?? s.Cancel); break;
                case PromptArguments p: p.SetResult(value is bool ok && ok ? promptText : null); break;
            }
        }

        string Tap(object target)
        {
            switch (target)
            {
                case Reply a: Answer(a.Dialog, a.Value); return null;
                case Button b:
                    if (!b.IsEnabled) return "? the button is disabled";
                    ((IButtonController)b).SendClicked();
                    return null;
                case ToolbarItem t:
                    if (!t.IsEnabled) return "? the item is disabled";
                    ((IMenuItemController)t).Activate();
                    return null;
                case Row r:
                    if (r.Group >= 0) ((IListViewController)r.List).NotifyRowTapped(r.Group, r.Index, r.Cell);
                    else ((IListViewController)r.List).NotifyRowTapped(r.Index, r.Cell);
                    return null;
                case Switch s:
                    ((IElementController)s).SetValueFromRenderer(Switch.IsToggledProperty, !s.IsToggled);
                    return null;
                case Map m:
                    // The tap lands on the centre of the visible region, or at 0,0 when there is
                    // none.
                    var at = m.VisibleRegion?.Center ?? new Position(0, 0);
                    m.SendMapClicked(at);
                    return null;
                case View v when v.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    // Every tap recognizer fires on a single tap, whatever its
                    // NumberOfTapsRequired.
                    foreach (var g in v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) g.SendTapped(v);
                    return null;
                case InputView _: case Picker _: case DatePicker _: case TimePicker _:
                    SetFocus((VisualElement)target);
                    return null;
                default: return "? not tappable";
            }
        }

        string Type(object target, string text)
        {
            switch (target)
            {
                case PromptArguments _: promptText = text; return null;
                case Entry _: case Editor _: case SearchBar _:
                    var input = (InputView)target;
                    if (!input.IsEnabled || input.IsReadOnly) return "? the field takes no typing";
                    // The whole text arrives as one change rather than one per key, and MaxLength
                    // is not applied.
                    SetFocus(input);
                    ((IElementController)input).SetValueFromRenderer(InputView.TextProperty, text);
                    return null;
                default: return "? no text field";
            }
        }

        string Pick(object target, string choice)
        {
            if (target is Map m)
            {
                var ll = choice.Split(',');
                m.SendMapClicked(new Position(double.Parse(ll[0], CultureInfo.InvariantCulture), double.Parse(ll[1], CultureInfo.InvariantCulture)));
                return null;
            }
            if (!(target is Picker p)) return "? no picker";
            int i = p.Items.IndexOf(choice);
            if (i < 0) i = p.Items.ToList().FindIndex(x => string.Equals(x, choice, StringComparison.OrdinalIgnoreCase));
            // An exact match is tried first, then any case, then a 1-based number: choice 2 picks
            // the second item unless an item is named 2.
            if (i < 0 && int.TryParse(choice, out int k)) i = k - 1;
            if (i < 0 || i >= p.Items.Count) return "? no choice " + choice;
            // The picker is focused and unfocused around the change, as its dialog opening and
            // closing would do.
            SetFocus(p);
            ((IElementController)p).SetValueFromRenderer(Picker.SelectedIndexProperty, i);
            SetFocus(null);
            return null;
        }

        string SetDate(object target, string value)
        {
            switch (target)
            {
                case DatePicker d:
                    SetFocus(d);
                    ((IElementController)d).SetValueFromRenderer(DatePicker.DateProperty, DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                    SetFocus(null);
                    return null;
                case TimePicker t:
                    // Times are given as h:mm, such as 9:05, and dates as yyyy-MM-dd.
                    SetFocus(t);
                    ((IElementController)t).SetValueFromRenderer(TimePicker.TimeProperty, TimeSpan.ParseExact(value, @"h\:mm", CultureInfo.InvariantCulture));
                    SetFocus(null);
                    return null;
                case RadCalendar c:
                    // yyyy-MM only swipes to that month; a full date taps that day.
                    if (value.Length == 7) { c.DisplayDate = DateTime.ParseExact(value, "yyyy-MM", CultureInfo.InvariantCulture); return null; }
                    var day = DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    c.DisplayDate = new DateTime(day.Year, day.Month, 1);
                    c.SelectedDate = day;
                    return null;
                default: return "? no date";
            }
        }
    }
}
