// Stand-in for the Android host: the device itself (start the app, screen text, console commands), used by the example and tests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using com.refractored;

namespace AndroidHost
{
    public sealed class Device
    {
        static Device current;
        static readonly TimeSpan IdleLimit = TimeSpan.FromSeconds(30);
        const string Usage = "usage: type ID TEXT | tap ID [N] | check ID [N] | item ID POS | press LABEL | menu ID|home | date MM/dd/yyyy | scroll ID | back | home | open | network on|off | screen | quit";

        readonly Session session;
        int toastMark, intentMark;
        string busy;

        Device(Assembly app) { session = new Session(app); }

        // Ends any previous run (each activity through its lifecycle), re-reads ANDROID_DATA and starts the MainLauncher activity.
        public static Device Launch(Assembly app)
        {
            current?.session.Shutdown();
            Prefs.Reset();
            Session.MainLauncher(app);
            var device = new Device(app);
            current = device;
            Session.Current = device.session;
            device.session.Post(device.session.Open);
            device.WaitIdle();
            return device;
        }

        public Activity TopActivity => OnUi(() => session.Top);
        public Dialog TopDialog => OnUi(() => TopDialogOf(session.Top));
        public IReadOnlyList<string> Toasts => OnUi(() => session.Toasts.ToList());
        public IReadOnlyList<Android.Content.Intent> OutsideIntents => OnUi(() => session.OutsideIntents.ToList());

        public string Screen()
        {
            string text = null;
            if (!session.Loop.Invoke(() => text = Render(), TimeSpan.FromSeconds(5))) text = "BUSY: the UI thread does not answer";
            return text;
        }

        public string Type(string id, string text) => Do(() =>
        {
            var (view, error) = Find(id, 1);
            if (error != null) return error;
            if (!(view is EditText edit)) return id + " is a " + view.GetType().Name + ", not a text field";
            if (!edit.Enabled) return id + " is disabled";
            if (!edit.FocusableInTouchMode) return id + " is read-only";
            Focus(edit);
            edit.Text = text;
            return null;
        });

        public string Tap(string id, int n = 1) => Do(() =>
        {
            var (view, error) = Find(id, n);
            if (error != null) return error;
            if (!view.Enabled) return id + " is disabled";
            if (view is EditText) Focus(view);
            if (view.Clickable) view.PerformClick();
            else if (!(view is EditText)) return id + " does not respond to taps";
            return null;
        });

        public string Check(string id, int n = 1) => Do(() =>
        {
            var (view, error) = Find(id, n);
            if (error != null) return error;
            if (!(view is CompoundButton box)) return id + " is a " + view.GetType().Name + ", not a check box";
            if (!box.Enabled) return id + " is disabled";
            box.PerformClick();
            return null;
        });

        public string Item(string id, int pos) => Do(() =>
        {
            var (view, error) = Find(id, 1);
            if (error != null) return error;
            if (!view.Enabled) return id + " is disabled";
            switch (view)
            {
                case ListView list:
                    if (pos < 0 || pos >= list.ItemCount) return id + " has no row " + pos;
                    list.ClickItem(pos);
                    return null;
                case Android.Support.V4.View.ViewPager pager:
                    if (pos < 0 || pos >= (pager.Adapter?.Count ?? 0)) return id + " has no page " + pos;
                    pager.SetCurrentItem(pos, true);
                    return null;
                case PagerSlidingTabStrip tabs:
                    if (pos < 0 || pos >= tabs.Titles.Length) return id + " has no tab " + pos;
                    tabs.Select(pos);
                    return null;
            }
            return id + " is a " + view.GetType().Name + ", not a list, pager or tab strip";
        });

        public string Press(string label) => Do(() =>
        {
            var top = session.Top;
            if (top == null || session.Background) return "no app on the screen";
            var item = top.Popup?.Items.FirstOrDefault(i => i.Title == label);
            if (item != null) { top.Popup.Select(item); return null; }
            foreach (var dialog in top.Dialogs.Where(d => d.IsShowing).Reverse().OfType<AlertDialog>())
                if (dialog.Press(label)) return null;
            return "no button or menu item \"" + label + "\"";
        });

        public string Menu(string id) => Do(() =>
        {
            var top = session.Top;
            if (top == null || session.Background) return "no app on the screen";
            if (top.Popup != null || TopDialogOf(top) != null) return "a dialog or menu is open";
            var menu = top.EnsureOptionsMenu();
            if (id == "home")
            {
                if (!top.HasHomeButton) return "this screen has no home/up button";
                top.OnOptionsItemSelected(new MenuItemImpl(Android.Resource.Id.Home, "home", "home"));
                return null;
            }
            var item = menu?.Items.FirstOrDefault(i => i.IdName == id) ?? menu?.Items.FirstOrDefault(i => i.Title == id);
            if (item == null) return "no menu item " + id;
            top.OnOptionsItemSelected(item);
            return null;
        });

        public string Date(string mmddyyyy) => Do(() =>
        {
            if (!DateTime.TryParseExact(mmddyyyy, new[] { "MM/dd/yyyy", "M/d/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                return "date wants MM/dd/yyyy";
            if (!(TopDialogOf(session.Top) is DatePickerDialog picker)) return "no date picker is open";
            picker.Pick(date);
            return null;
        });

        public string Scroll(string id) => Do(() =>
        {
            var (view, error) = Find(id, 1);
            if (error != null) return error;
            if (!(view is ScrollView || view is HorizontalScrollView)) return id + " is a " + view.GetType().Name + ", not a scroll view";
            view.ScrollY = 10000;
            return null;
        });

        public string Back() => Do(() =>
        {
            var top = session.Top;
            if (top == null || session.Background) return "no app on the screen";
            if (top.Popup != null) { top.Popup.Dismiss(); return null; }
            var dialog = TopDialogOf(top);
            if (dialog == null) top.OnBackPressed();
            else if (dialog.Cancelable) dialog.Dismiss();
            else return "the dialog cannot be cancelled";
            return null;
        });

        public string Home() => Do(() =>
        {
            if (session.Background) return "the app is already in the background";
            session.GoHome();
            return null;
        });

        public string Open() => Do(() =>
        {
            if (!session.Background && session.Top != null) return "the app is already open";
            session.Open();
            return null;
        });

        public string Network(bool on) => Do(() => { session.NetworkOn = on; return null; });

        public string Run(string commandLine)
        {
            var line = (commandLine ?? "").Trim();
            var parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string verb = parts.Length > 0 ? parts[0].ToLowerInvariant() : "";
            string arg = parts.Length > 1 ? parts[1] : null;
            string rest = line.Length > verb.Length ? line.Substring(verb.Length).Trim() : "";
            int number = parts.Length > 2 && int.TryParse(parts[2], out var k) ? k : -1;
            switch (verb)
            {
                case "type" when arg != null: return Type(arg, Unquote(parts.Length > 2 ? parts[2] : ""));
                case "tap" when arg != null && (parts.Length < 3 || number > 0): return Tap(arg, parts.Length > 2 ? number : 1);
                case "check" when arg != null && (parts.Length < 3 || number > 0): return Check(arg, parts.Length > 2 ? number : 1);
                case "item" when arg != null && number >= 0: return Item(arg, number);
                case "press" when rest != "": return Press(Unquote(rest));
                case "menu" when arg != null: return Menu(rest);
                case "date" when arg != null: return Date(arg);
                case "scroll" when arg != null: return Scroll(arg);
                case "back": return Back();
                case "home": return Home();
                case "open": return Open();
                case "network" when arg == "on" || arg == "off": return Network(arg == "on");
                case "screen": return Do(() => null);
                case "quit": return "";
            }
            return Usage + "\n" + Screen();
        }

        public void RunConsole(TextReader input, TextWriter output)
        {
            output.WriteLine(Screen());
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0) continue;
                if (line == "quit") break;
                output.WriteLine(Run(line));
                output.WriteLine();
            }
        }

        // Every command: wait until the app is idle, act on the UI thread, wait again, then show the screen.
        string Do(Func<string> action)
        {
            WaitIdle();
            string message = null;
            bool ran = session.Loop.Invoke(() =>
            {
                toastMark = session.Toasts.Count;
                intentMark = session.OutsideIntents.Count;
                try { message = action(); }
                catch (Exception e) { session.Crash(e); }
            }, IdleLimit);
            if (!ran) busy = "BUSY: the app did not become idle within " + IdleLimit.TotalSeconds + " s";
            else WaitIdle();
            return (message != null ? message + "\n" : "") + Screen();
        }

        void WaitIdle() =>
            busy = session.Loop.WaitIdle(IdleLimit) ? null : "BUSY: the app did not become idle within " + IdleLimit.TotalSeconds + " s";

        T OnUi<T>(Func<T> f)
        {
            T result = default;
            session.Loop.Invoke(() => result = f(), TimeSpan.FromSeconds(5));
            return result;
        }

        static Dialog TopDialogOf(Activity a) => a?.Dialogs.LastOrDefault(d => d.IsShowing);

        static void Focus(View view)
        {
            var root = view;
            while (root.Parent != null) root = root.Parent;
            foreach (var v in All(root)) v.HasFocus = false;
            view.HasFocus = true;
        }

        static IEnumerable<View> All(View root) => new[] { root }.Concat(root.Children.SelectMany(All));

        static IEnumerable<View> Shown(View root) =>
            root.Visibility != ViewStates.Visible ? Enumerable.Empty<View>() : new[] { root }.Concat(root.ShownChildren.SelectMany(Shown));

        // The n-th shown view with that Resource.Id name, where the user can reach it (the top dialog, else the activity).
        (View, string) Find(string id, int n)
        {
            var top = session.Top;
            if (top == null) return (null, "no activity on the screen");
            if (session.Background) return (null, "the app is in the background (open brings it back)");
            if (top.Popup != null) return (null, "a menu is open: press one of its items or back");
            var dialog = TopDialogOf(top);
            if (dialog is ProgressDialog) return (null, "waiting: the progress dialog " + ScreenText.Quote(((ProgressDialog)dialog).Message) + " is showing");
            if (dialog != null && dialog.Content == null) return (null, "a dialog is open: press one of its buttons");
            var root = dialog != null ? dialog.Content : top.ContentView;
            if (root == null) return (null, "the screen has no views");
            int? value = AppResources.For(session.App).IdValue(id);
            bool Match(View v) => value != null ? v.Id == value : v.XmlId == id;
            var shown = Shown(root).Where(Match).ToList();
            if (shown.Count >= n) return (shown[n - 1], null);
            if (value == null && !All(root).Any(Match)) return (null, "unknown id " + id);
            return (null, All(root).Count(Match) > shown.Count ? id + " is not shown" : "no view " + id + (n > 1 ? " #" + n : "") + " on this screen");
        }

        string Render()
        {
            var sb = new StringBuilder();
            var webs = new List<WebView>();
            var top = session.Top;
            try
            {
                if (top == null) sb.AppendLine("[no activity] (app closed)");
                else if (session.Background) sb.AppendLine("[home screen] " + top.GetType().Name + " in background");
                else
                {
                    sb.AppendLine("[" + top.GetType().Name + "]");
                    if (top.ContentView != null) RenderTree(sb, top.ContentView, "", webs);
                    var menu = top.EnsureOptionsMenu();
                    var options = (top.HasHomeButton ? new[] { "home" } : new string[0])
                        .Concat(menu?.Items.Select(i => (i.IdName ?? i.ItemId.ToString()) + " " + ScreenText.Quote(i.Title)) ?? new string[0]).ToList();
                    if (options.Count > 0) sb.AppendLine("options: " + string.Join(" | ", options));
                    if (top.Popup != null) sb.AppendLine("menu: " + string.Join(" | ", top.Popup.Items.Select(i => i.Title)));
                    var showing = top.Dialogs.Where(d => d.IsShowing).ToList();
                    foreach (var p in showing.OfType<ProgressDialog>()) sb.AppendLine(p.Describe());
                    var dialog = showing.LastOrDefault(d => !(d is ProgressDialog));
                    if (dialog != null)
                    {
                        sb.AppendLine(dialog.Describe());
                        if (dialog.Content != null) RenderTree(sb, dialog.Content, "  ", webs);
                    }
                }
            }
            catch (Exception e) { session.Crash(e); }
            foreach (var t in session.Toasts.Skip(toastMark)) sb.AppendLine("toast: " + ScreenText.Quote(t));
            foreach (var i in session.OutsideIntents.Skip(intentMark)) sb.AppendLine("intent: " + i);
            foreach (var w in webs.Where(w => w.Shown != null)) sb.AppendLine("web: " + w.Shown);
            if (busy != null) sb.AppendLine(busy);
            if (session.LastCrash != null) sb.AppendLine("CRASH: " + session.LastCrash);
            return sb.ToString().TrimEnd('\n');
        }

        void RenderTree(StringBuilder sb, View view, string indent, List<WebView> webs)
        {
            if (view.Visibility != ViewStates.Visible) return;
            if (view is WebView web) webs.Add(web);
            var line = Line(view);
            if (line != null) sb.AppendLine(indent + line);
            if (view is AdapterView list)
            {
                var rows = list.Children.ToList();
                for (int i = 0; i < rows.Count; i++)
                {
                    if (rows[i].Visibility != ViewStates.Visible) continue;
                    var cells = Shown(rows[i]).Select(Line).Where(l => l != null);
                    sb.AppendLine(indent + "  " + list.RowLabels[i] + ": " + string.Join(" | ", cells));
                }
                return;
            }
            foreach (var child in view.ShownChildren) RenderTree(sb, child, indent, webs);
        }

        string Line(View view)
        {
            var id = AppResources.For(session.App).Name("Id", view.Id) ?? view.XmlId;
            var describe = view.Describe();
            bool hasText = view is TextView tv ? tv.Text.Length > 0 : describe != null;
            if (id == null && !hasText) return null;
            return (id != null ? id + ": " : "") + view.GetType().Name + (describe != null ? " " + describe : "") + (view.Enabled ? "" : " (disabled)");
        }

        static string Unquote(string s) => s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
    }

    internal static class ScreenText
    {
        internal static string Quote(string s)
        {
            s = (s ?? "").Replace("\r", "").Replace("\n", "\\n");
            if (s.Length > 300) s = s.Substring(0, 300) + "...";
            return "\"" + s + "\"";
        }
    }
}
