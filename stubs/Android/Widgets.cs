// Stand-in for the Android host: Android.Widget (text views, buttons, layouts, lists, adapters, popup menu, toast), Android.Text and Android.Graphics.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using AndroidHost;

namespace Android.Widget
{
    public class TextView : View
    {
        string text = "";
        internal string Hint;

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }

        public string Text { get => text; set => text = value ?? ""; }

        public Java.Lang.ICharSequence TextFormatted
        {
            get => new Java.Lang.String(text);
            set => Text = value?.ToString();
        }

        /// <summary>
        /// The buffer type is ignored, and TextFormatted gives back a plain string without the
        /// spans Android keeps.
        /// </summary>
        public void SetText(Java.Lang.ICharSequence text, BufferType type) => TextFormatted = text;
        /// <summary>
        /// The error text is only stored; Android's TextView shows it as an error icon with a popup
        /// message.
        /// </summary>
        public string Error { get; set; }
        public IMovementMethod MovementMethod { get; set; }
        /// <summary>
        /// Color, typeface and compound drawables are accepted and have no effect in this stub,
        /// whereas Android redraws the text with them.
        /// </summary>
        public void SetTextColor(Color color) { }
        public void SetTypeface(Typeface tf, TypefaceStyle style) { }
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) { }

        internal override string Describe() =>
            ScreenText.Quote(text) + (text.Length == 0 && !string.IsNullOrEmpty(Hint) ? " hint " + ScreenText.Quote(Hint) : "");

        internal override void ApplyXml(XmlAttrs a)
        {
            base.ApplyXml(a);
            if (a.Get("text") != null) Text = a.Text("text");
            if (a.Get("hint") != null) Hint = a.Text("hint");
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { FocusableInTouchMode = true; Clickable = true; }
        /// <summary>
        /// This constructor does not pass the attribute set on, while Android's EditText reads its
        /// XML attributes here.
        /// </summary>
        public EditText(Context context, IAttributeSet attrs) : this(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Focusable = true; Clickable = true; }
        public Button(Context context, IAttributeSet attrs) : this(context) { }
    }

    public abstract class CompoundButton : Button
    {
        bool isChecked;

        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context) { }

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        internal virtual void Toggle() => Checked = !Checked;

        internal override string Describe() => base.Describe() + (isChecked ? " [x]" : " [ ]");

        internal override void ApplyXml(XmlAttrs a)
        {
            base.ApplyXml(a);
            isChecked = a.Get("checked") == "true";
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context) { }
        internal override void Toggle() => Checked = true;
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context) { }
        /// <summary>
        /// The resource is ignored; Android's ImageView would show that drawable.
        /// </summary>
        public void SetImageResource(int resId) { }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { Focusable = true; Clickable = true; }
        public ImageButton(Context context, IAttributeSet attrs) : this(context) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context) { }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context) { }
    }

    public class TableLayout : LinearLayout
    {
        public TableLayout(Context context) : base(context) { }
        public TableLayout(Context context, IAttributeSet attrs) : base(context) { }
    }

    public class TableRow : LinearLayout
    {
        public TableRow(Context context) : base(context) { }
        public TableRow(Context context, IAttributeSet attrs) : base(context) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context) { }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context) { }
    }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { }
        public DatePicker(Context context, IAttributeSet attrs) : base(context) { }
        internal DateTime Date = DateTime.Today;
    }

    public class SeekBar : View
    {
        public SeekBar(Context context) : base(context) { }
    }

    // Lists: rows are (re)built from the adapter after the current callback, as Android's layout pass does.
    public abstract class AdapterView : ViewGroup
    {
        internal readonly List<string> RowLabels = new List<string>();
        bool rowsRequested;

        protected AdapterView(Context context) : base(context) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        internal void RequestRows()
        {
            if (rowsRequested) return;
            rowsRequested = true;
            var session = Session.Current;
            if (session == null) { rowsRequested = false; BuildRows(); return; }
            session.Post(() => { rowsRequested = false; BuildRows(); });
        }

        internal abstract void BuildRows();

        internal void AddRow(string label, View row)
        {
            if (row == null) return;
            AddView(row);
            RowLabels.Add(label);
        }

        internal void ClearRows()
        {
            children.Clear();
            RowLabels.Clear();
        }

        internal virtual void ClickRow(int position, long id)
        {
            int at = RowLabels.IndexOf(position.ToString());
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, at < 0 ? null : children[at], position, id));
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent; View = view; Position = position; Id = id;
            }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public class ListView : AdapterView
    {
        IListAdapter adapter;

        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context) { }

        public IListAdapter Adapter
        {
            get => adapter;
            set
            {
                // Only BaseAdapter subclasses get their data-change notices wired here; Android's
                // ListView registers an observer with any adapter.
                if (adapter is BaseAdapter old) old.DataChanged -= RequestRows;
                adapter = value;
                if (adapter is BaseAdapter now) now.DataChanged += RequestRows;
                RequestRows();
            }
        }

        // Rows of the last pass go back to the adapter as convertView, in order, as Android's recycler hands them on.
        internal override void BuildRows()
        {
            var spare = new Queue<View>(children);
            ClearRows();
            if (adapter == null) return;
            // Every position gets a row at once, unlike Android's ListView, which asks the adapter
            // only for the rows that fit on screen.
            for (int i = 0; i < adapter.Count; i++) AddRow(i.ToString(), adapter.GetView(i, Next(spare), this));
        }

        internal static View Next(Queue<View> spare) => spare.Count > 0 ? spare.Dequeue() : null;

        internal virtual int ItemCount => adapter?.Count ?? 0;
        internal virtual void ClickItem(int position) => ClickRow(position, adapter.GetItemId(position));
    }

    public class ExpandableListView : ListView
    {
        IExpandableListAdapter expandable;
        readonly HashSet<int> expanded = new HashSet<int>();

        public ExpandableListView(Context context) : base(context) { }
        public ExpandableListView(Context context, IAttributeSet attrs) : base(context) { }

        public event EventHandler<GroupClickEventArgs> GroupClick;
        public event EventHandler<GroupExpandEventArgs> GroupExpand;

        public void SetAdapter(IExpandableListAdapter adapter)
        {
            if (expandable is BaseExpandableListAdapter old) old.DataChanged -= RequestRows;
            expandable = adapter;
            expanded.Clear();
            if (adapter is BaseExpandableListAdapter now) now.DataChanged += RequestRows;
            RequestRows();
        }

        public bool ExpandGroup(int groupPos)
        {
            if (expandable == null) throw new NullReferenceException("ExpandableListView has no adapter");
            if (!expanded.Add(groupPos)) return false;
            expandable.OnGroupExpanded(groupPos);
            GroupExpand?.Invoke(this, new GroupExpandEventArgs(groupPos));
            RequestRows();
            return true;
        }

        public bool CollapseGroup(int groupPos)
        {
            if (expandable == null) throw new NullReferenceException("ExpandableListView has no adapter");
            if (!expanded.Remove(groupPos)) return false;
            // No collapse event is raised here, whereas Android also notifies its group-collapse
            // listener.
            expandable.OnGroupCollapsed(groupPos);
            RequestRows();
            return true;
        }

        internal override void BuildRows()
        {
            if (expandable == null) { base.BuildRows(); return; }
            // Group rows and child rows are recycled apart, as Android keeps a scrap heap per view type.
            var groups = new Queue<View>();
            var kids = new Queue<View>();
            for (int i = 0; i < children.Count; i++) (RowLabels[i].Contains('.') ? kids : groups).Enqueue(children[i]);
            ClearRows();
            for (int g = 0; g < expandable.GroupCount; g++)
            {
                bool open = expanded.Contains(g);
                AddRow(g.ToString(), expandable.GetGroupView(g, open, Next(groups), this));
                if (!open) continue;
                int n = expandable.GetChildrenCount(g);
                for (int c = 0; c < n; c++) AddRow(g + "." + c, expandable.GetChildView(g, c, c == n - 1, Next(kids), this));
            }
        }

        internal override int ItemCount => expandable?.GroupCount ?? base.ItemCount;

        internal override void ClickItem(int position)
        {
            if (expandable == null) { base.ClickItem(position); return; }
            int at = RowLabels.IndexOf(position.ToString());
            var args = new GroupClickEventArgs(this, at < 0 ? null : children[at], position, position);
            GroupClick?.Invoke(this, args);
            if (args.Handled) return;
            if (expanded.Contains(position)) CollapseGroup(position); else ExpandGroup(position);
        }

        public class GroupClickEventArgs : EventArgs
        {
            public GroupClickEventArgs(ExpandableListView parent, View clickedView, int groupPosition, long id)
            {
                Parent = parent; ClickedView = clickedView; GroupPosition = groupPosition; Id = id;
            }
            public bool Handled { get; set; }
            public ExpandableListView Parent { get; }
            public View ClickedView { get; }
            public int GroupPosition { get; }
            public long Id { get; }
        }

        public class GroupExpandEventArgs : EventArgs
        {
            public GroupExpandEventArgs(int groupPosition) { GroupPosition = groupPosition; }
            public int GroupPosition { get; }
        }
    }

    public interface IListAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IExpandableListAdapter
    {
        int GroupCount { get; }
        int GetChildrenCount(int groupPosition);
        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        void OnGroupExpanded(int groupPosition);
        void OnGroupCollapsed(int groupPosition);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        internal event Action DataChanged;
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public void NotifyDataSetChanged() => DataChanged?.Invoke();
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => this[position] as Java.Lang.Object;
    }

    public class ArrayAdapter : BaseAdapter
    {
        readonly Context context;
        readonly int resource;
        readonly Func<int> count;
        readonly Func<int, object> at;

        internal ArrayAdapter(Context context, int resource, Func<int> count, Func<int, object> at)
        {
            this.context = context; this.resource = resource; this.count = count; this.at = at;
        }

        public override int Count => count();
        public override Java.Lang.Object GetItem(int position) => at(position) as Java.Lang.Object ?? new Java.Lang.String(at(position)?.ToString());
        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A new row is inflated on every call and convertView is ignored, whereas Android's
            // ArrayAdapter reuses a convertView it is given.
            var row = Layouts.Inflate(context, resource) as TextView
                ?? throw new InvalidOperationException("ArrayAdapter requires the resource ID to be a TextView");
            row.Text = at(position)?.ToString();
            return row;
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
            : base(context, textViewResourceId, () => objects.Count, i => objects[i]) { }
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        internal event Action DataChanged;
        public abstract int GroupCount { get; }
        public abstract bool HasStableIds { get; }
        public abstract int GetChildrenCount(int groupPosition);
        public abstract Java.Lang.Object GetGroup(int groupPosition);
        public abstract long GetGroupId(int groupPosition);
        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
        public abstract long GetChildId(int groupPosition, int childPosition);
        public abstract bool IsChildSelectable(int groupPosition, int childPosition);
        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        public virtual void OnGroupExpanded(int groupPosition) { }
        public virtual void OnGroupCollapsed(int groupPosition) { }
        public void NotifyDataSetChanged() => DataChanged?.Invoke();
    }

    public class PopupMenu : Java.Lang.Object
    {
        readonly Context context;
        readonly MenuImpl menu = new MenuImpl();
        Activity owner;

        /// <summary>
        /// The anchor is ignored, so the menu has no place on screen, while Android shows it next
        /// to the anchor.
        /// </summary>
        public PopupMenu(Context context, View anchor) { this.context = context; }

        public IMenu Menu => menu;
        public void Inflate(int menuRes) => menu.Inflate(AppResources.For(context), menuRes);
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        public event EventHandler<DismissEventArgs> DismissEvent;

        public void Show()
        {
            owner = Activity.OwnerOf(context);
            if (owner == null || owner.Destroyed) return;
            if (owner.Popup != null && owner.Popup != this) owner.Popup.Dismiss();
            owner.Popup = this;
        }

        public void Dismiss()
        {
            if (owner?.Popup != this) return;
            owner.Popup = null;
            DismissEvent?.Invoke(this, new DismissEventArgs(this));
        }

        internal IReadOnlyList<MenuItemImpl> Items => menu.Items;

        internal void Select(MenuItemImpl item)
        {
            try { MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(true, item)); }
            finally { Dismiss(); }
        }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; }
            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }

        public class DismissEventArgs : EventArgs
        {
            public DismissEventArgs(PopupMenu menu) { Menu = menu; }
            public PopupMenu Menu { get; }
        }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        readonly string text;
        Toast(string text) { this.text = text ?? ""; }

        /// <summary>
        /// Context and duration are ignored; Show only records the text on the current session and
        /// does nothing without one, while Android displays the toast.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Session.Current?.Toasts.Add(text);
    }
}

namespace Android.Text
{
    public interface ISpanned : Java.Lang.ICharSequence { }

    public static class Html
    {
        // The text without tags: whitespace collapsed, <br> and paragraphs as line breaks, entities decoded.
        public static ISpanned FromHtml(string source)
        {
            // Only plain text comes back: bold, links and other styling that Android's FromHtml
            // keeps as spans are dropped.
            var s = System.Text.RegularExpressions.Regex.Replace(source ?? "", @"\s+", " ");
            s = System.Text.RegularExpressions.Regex.Replace(s, @"<br\s*/?>", "\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            s = System.Text.RegularExpressions.Regex.Replace(s, @"</?(p|div|h\d)\b[^>]*>", "\n\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            s = System.Text.RegularExpressions.Regex.Replace(s, @"<[^>]*>", "");
            s = System.Text.RegularExpressions.Regex.Replace(s, @"\n( ?\n)+", "\n\n").Trim();
            return new Spanned(System.Net.WebUtility.HtmlDecode(s));
        }

        sealed class Spanned : Java.Lang.Object, ISpanned
        {
            readonly string text;
            internal Spanned(string text) { this.text = text; }
            public override string ToString() => text;
        }
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod { }
    public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod { }
}

namespace Android.Graphics
{
    public struct Color
    {
        internal readonly int Argb;
        internal Color(int argb) { Argb = argb; }

        public static Color ParseColor(string colorString)
        {
            var s = colorString?.Trim() ?? "";
            // Only #RRGGBB and #AARRGGBB parse here; color names such as red or blue, which
            // Android's ParseColor accepts, throw ArgumentException in this stub.
            if (s.StartsWith("#") && (s.Length == 7 || s.Length == 9)
                && uint.TryParse(s.Substring(1), System.Globalization.NumberStyles.HexNumber, null, out uint v))
                return new Color((int)(s.Length == 7 ? v | 0xFF000000 : v));
            throw new ArgumentException("Unknown color: " + colorString);
        }
    }

    public class Typeface : Java.Lang.Object { internal Typeface() { } }
    public enum TypefaceStyle { Normal = 0 }
    public class Bitmap : Java.Lang.Object { internal Bitmap() { } }
}

namespace Android.Graphics.Drawables { public static class StandInMarker { } }
namespace Android.Graphics.Pdf { public static class StandInMarker { } }
namespace Android.Views.InputMethods { public static class StandInMarker { } }
