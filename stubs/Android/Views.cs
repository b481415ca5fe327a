// Stand-in for the Android host: Android.Views (View, ViewGroup, LayoutInflater, menus) and the layout/menu inflation it does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Util;
using AndroidHost;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public class View : Java.Lang.Object
    {
        EventHandler click;
        bool focusable, focusableInTouchMode;
        int scrollY;

        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { }

        public Context Context { get; }
        public int Id { get; set; } = -1;
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public bool HasFocus { get; internal set; }
        public Java.Lang.Object Tag { get; set; }
        /// <summary>
        /// Fixed at 0 because nothing is laid out, while Android reports the view's laid-out
        /// position and size.
        /// </summary>
        public int Bottom => 0;
        public int Height => 0;

        public bool Focusable
        {
            get => focusable;
            set { focusable = value; if (!value) focusableInTouchMode = false; }
        }

        public bool FocusableInTouchMode
        {
            get => focusableInTouchMode;
            set { focusableInTouchMode = value; if (value) focusable = true; }
        }

        public int ScrollY
        {
            get => scrollY;
            set
            {
                int old = scrollY;
                scrollY = value;
                if (old != value) OnScrollChanged(0, value, 0, old);
            }
        }

        public event EventHandler Click
        {
            add { click += value; Clickable = true; }
            remove { click -= value; }
        }

        public virtual bool PerformClick()
        {
            if (click == null) return false;
            click(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// These three do nothing here, while Android changes the padding or the background.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom) { }
        public void SetBackgroundColor(Color color) { }
        public void SetBackgroundResource(int resid) { }
        public void ClearFocus() { HasFocus = false; }

        public View FindViewById(int id) => id == -1 ? null : Find(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt) { }

        // Host side: tree, XML attributes, what the screen shows.
        internal ViewGroup Parent;
        internal string XmlId;
        internal string LayoutGravity;

        internal View Find(int id)
        {
            if (Id == id) return this;
            foreach (var c in Children)
            {
                var found = c.Find(id);
                if (found != null) return found;
            }
            return null;
        }

        internal virtual IEnumerable<View> Children => Enumerable.Empty<View>();
        internal virtual IEnumerable<View> ShownChildren => Children.Where(c => c.Visibility == ViewStates.Visible);
        internal virtual string Describe() => null;

        internal virtual void ApplyXml(XmlAttrs a)
        {
            var id = a.Get("id");
            if (id != null)
            {
                XmlId = id.Substring(id.IndexOf('/') + 1);
                Id = a.Res.IdValue(XmlId) ?? -1;
            }
            switch (a.Get("visibility"))
            {
                case "invisible": Visibility = ViewStates.Invisible; break;
                case "gone": Visibility = ViewStates.Gone; break;
            }
            if (a.Get("enabled") is string en) Enabled = en == "true";
            if (a.Get("focusable") is string fo) Focusable = fo == "true";
            if (a.Get("focusableInTouchMode") is string ft) FocusableInTouchMode = ft == "true";
            if (a.Get("clickable") is string cl) Clickable = cl == "true";
            LayoutGravity = a.Get("layout_gravity");
        }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// There is no check that the child already has a parent, while Android throws
        /// IllegalStateException in that case.
        /// </summary>
        internal void AddView(View child)
        {
            child.Parent = this;
            children.Add(child);
        }

        internal override IEnumerable<View> Children => children;
    }

    public class InflateException : Exception
    {
        public InflateException(string message) : base(message) { }
        public InflateException(string message, Exception inner) : base(message, inner) { }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;
        internal LayoutInflater(Context context) { this.context = context; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Layouts.Inflate(context, resource);
            if (root == null || !attachToRoot) return view;
            root.AddView(view);
            return root;
        }
    }

    public interface IMenu
    {
        IMenuItem Add(int groupId, int itemId, int order, string title);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
    }

    public class MenuInflater : Java.Lang.Object
    {
        readonly Context context;
        internal MenuInflater(Context context) { this.context = context; }

        /// <summary>
        /// Works only with this stub's MenuImpl, and any other IMenu fails the cast, while Android
        /// fills any menu.
        /// </summary>
        public void Inflate(int menuRes, IMenu menu) => ((MenuImpl)menu).Inflate(AppResources.For(context), menuRes);
    }

    internal sealed class MenuImpl : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItemImpl> Items = new List<MenuItemImpl>();

        /// <summary>
        /// groupId and order are ignored and items keep the order they were added in, while Android
        /// groups and sorts items by them.
        /// </summary>
        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItemImpl(itemId, title, null);
            Items.Add(item);
            return item;
        }

        internal void Inflate(AppResources res, int menuRes)
        {
            foreach (var e in res.Menu(menuRes).Descendants("item"))
            {
                var a = new XmlAttrs(e, res);
                var idName = a.Get("id")?.Split('/').Last();
                int id = idName == null ? 0 : res.IdValue(idName) ?? 0;
                // Only id and title are read here, so icons, showAsAction and other item
                // attributes are ignored.
                Items.Add(new MenuItemImpl(id, a.Text("title") ?? "", idName));
            }
        }
    }

    internal sealed class MenuItemImpl : Java.Lang.Object, IMenuItem
    {
        internal readonly string Title, IdName;
        internal MenuItemImpl(int itemId, string title, string idName) { ItemId = itemId; Title = title ?? ""; IdName = idName; }
        public int ItemId { get; }
        public Java.Lang.ICharSequence TitleFormatted => new Java.Lang.String(Title);
    }
}

namespace AndroidHost
{
    using Android.Views;

    // The attributes of one layout element (android:* names), as the IAttributeSet a view is built with.
    internal sealed class XmlAttrs : IAttributeSet
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        readonly XElement element;
        internal readonly AppResources Res;

        internal XmlAttrs(XElement element, AppResources res) { this.element = element; Res = res; }

        internal string Get(string name) => (string)element.Attribute(AndroidNs + name);
        internal string Text(string name) => Res.Text(Get(name));
    }

    // Builds view trees from the app's embedded layout files.
    internal static class Layouts
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        internal static View Inflate(Context context, int resource)
        {
            // Gives a bare TextView with no id, while the root of Android's simple_list_item_1 has
            // the id text1.
            if (resource == Android.Resource.Layout.SimpleListItem1) return new Android.Widget.TextView(context);
            var res = AppResources.For(context);
            return Build(context, res, res.Layout(resource), res.Name("Layout", resource));
        }

        static View Build(Context context, AppResources res, XElement e, string file)
        {
            string tag = e.Name.LocalName;
            if (tag == "include")
            {
                var name = ((string)e.Attribute("layout") ?? "").Split('/').Last();
                var included = res.Xml("layout", name) ?? throw new InflateException("layout/" + file + ": no layout @layout/" + name + " to include");
                var view = Build(context, res, included, name);
                var a = new XmlAttrs(e, res);
                // Only an id or visibility triggers this, but then ApplyXml takes every attribute
                // it reads from the include tag, layout_gravity too, while Android takes layout_*
                // values from an include only when both layout_width and layout_height are set.
                if (a.Get("id") != null || a.Get("visibility") != null) view.ApplyXml(a);
                return view;
            }
            var type = Resolve(tag) ?? throw new InflateException("Binary XML file layout/" + file + ": Error inflating class " + tag);
            var attrs = new XmlAttrs(e, res);
            View v;
            try
            {
                // Falls back to a constructor that takes only a Context, while Android's inflater
                // needs the (Context, IAttributeSet) constructor and fails without it.
                var withAttrs = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
                v = withAttrs != null ? (View)withAttrs.Invoke(new object[] { context, attrs })
                                      : (View)Activator.CreateInstance(type, context);
            }
            catch (TargetInvocationException x) when (x.InnerException != null)
            {
                var inner = x.InnerException;
                throw new InflateException("Binary XML file layout/" + file + ": Error inflating class " + tag + ": " + inner.GetType().Name + ": " + inner.Message, inner);
            }
            v.ApplyXml(attrs);
            foreach (var child in e.Elements())
            {
                if (child.Name.LocalName == "requestFocus") continue;
                if (v is ViewGroup g) g.AddView(Build(context, res, child, file));
                else throw new InflateException("Binary XML file layout/" + file + ": " + tag + " is not a ViewGroup but has children");
            }
            return v;
        }

        /// <summary>
        /// Tags match without regard to case here, and bare names are looked up in Android.Widget,
        /// Android.Views and Android.Webkit, while Android's class names are case-sensitive.
        /// </summary>
        static Type Resolve(string tag)
        {
            lock (types)
            {
                if (types.TryGetValue(tag, out var known)) return known;
                Type found = null;
                if (!tag.Contains('.'))
                {
                    var asm = typeof(View).Assembly;
                    found = new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }
                        .Select(ns => asm.GetType(ns + tag, false, true)).FirstOrDefault(t => t != null);
                }
                else
                {
                    found = AppDomain.CurrentDomain.GetAssemblies().SelectMany(AppResources.TypesOf)
                        .FirstOrDefault(t => string.Equals(t.FullName, tag, StringComparison.OrdinalIgnoreCase));
                }
                if (found != null && !typeof(View).IsAssignableFrom(found)) found = null;
                return types[tag] = found;
            }
        }
    }
}
