// Stand-in for the Android host: the Android Support v4/v7 libraries (support fragments, ViewPager, DrawerLayout, AppCompat).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views;
using AndroidHost;

namespace Android.Support.V4.App
{
    using View = global::Android.Views.View;

    public class FragmentActivity : global::Android.App.Activity
    {
        /// <summary>
        /// Returns a new manager on every read, while Android keeps one manager per activity and
        /// returns that same instance each time.
        /// </summary>
        public FragmentManager SupportFragmentManager => new FragmentManager(this);
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly FragmentActivity Activity;
        internal FragmentManager(FragmentActivity activity) { Activity = activity; }
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(Activity);
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        internal readonly FragmentActivity Activity;
        internal FragmentTransaction(FragmentActivity activity) { Activity = activity; }
    }

    public class Fragment : global::Android.App.HostedFragment<FragmentActivity>
    {
        public Fragment() { }

        public FragmentManager FragmentManager => Activity?.SupportFragmentManager;
        public Fragment TargetFragment { get; private set; }

        /// <summary>
        /// The request code is dropped here, while Android keeps it and returns it from
        /// TargetRequestCode.
        /// </summary>
        public void SetTargetFragment(Fragment fragment, int requestCode) => TargetFragment = fragment;
    }

    public class DialogFragment : Fragment
    {
        public DialogFragment() { }

        public global::Android.App.Dialog Dialog { get; private set; }
        public bool ShowsDialog { get; set; } = true;

        public virtual global::Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new global::Android.App.Dialog(Activity);

        /// <summary>
        /// Ignores the tag and ShowsDialog and runs no transaction, while Android adds the fragment
        /// under that tag in a committed transaction and shows no dialog when ShowsDialog is false.
        /// </summary>
        public void Show(FragmentManager manager, string tag) => ShowIn(manager.Activity);

        public int Show(FragmentTransaction transaction, string tag)
        {
            ShowIn(transaction.Activity);
            return 0;
        }

        void ShowIn(FragmentActivity host)
        {
            Attach(host, null, () => Dialog = OnCreateDialog(null));
            if (Dialog == null) return;
            if (RootView != null) Dialog.Content = RootView;
            Dialog.Dismissed = Detach;
            Dialog.Show();
        }

        public void Dismiss()
        {
            if (Dialog != null) Dialog.Dismiss(); else Detach();
        }
    }

    public abstract class FragmentStatePagerAdapter : global::Android.Support.V4.View.PagerAdapter
    {
        readonly FragmentManager fm;

        public FragmentStatePagerAdapter(FragmentManager fm) { this.fm = fm; }

        public abstract Fragment GetItem(int position);

        internal override Java.Lang.Object CreatePage(global::Android.Support.V4.View.ViewPager pager, int position, out View view)
        {
            var fragment = GetItem(position);
            fragment.Attach(fm.Activity, pager);
            view = fragment.RootView;
            return fragment;
        }

        /// <summary>
        /// Detaches without saving the fragment's state, while Android's adapter saves it and
        /// restores it when the fragment for that position is made again.
        /// </summary>
        internal override void DestroyPage(Java.Lang.Object page) => ((Fragment)page).Detach();
    }
}

namespace Android.Support.V4.View
{
    using View = global::Android.Views.View;

    public abstract class PagerAdapter : Java.Lang.Object
    {
        internal event Action Changed;
        public abstract int Count { get; }
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
        public virtual int GetItemPosition(Java.Lang.Object @object) => -1;
        public void NotifyDataSetChanged() => Changed?.Invoke();

        internal virtual Java.Lang.Object CreatePage(ViewPager pager, int position, out View view) { view = null; return null; }
        internal virtual void DestroyPage(Java.Lang.Object page) { }
    }

    // Pages are made from the adapter after the current callback (the layout pass), within OffscreenPageLimit of the current one.
    public class ViewPager : ViewGroup
    {
        PagerAdapter adapter;
        readonly SortedDictionary<int, (Java.Lang.Object page, View view)> pages = new SortedDictionary<int, (Java.Lang.Object, View)>();
        bool populateRequested;

        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context) { }

        public int OffscreenPageLimit { get; set; } = 1;
        internal int CurrentItem { get; private set; }

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                foreach (var i in pages.Keys.ToList()) DestroyPage(i);
                if (adapter != null) adapter.Changed -= DataChanged;
                adapter = value;
                if (adapter != null) adapter.Changed += DataChanged;
                CurrentItem = 0;
                RequestPopulate();
            }
        }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            // With no adapter, this stub sets item 0, while Android leaves the current item
            // unchanged; smoothScroll is ignored.
            CurrentItem = Math.Max(0, Math.Min(item, (adapter?.Count ?? 1) - 1));
            RequestPopulate();
        }

        internal override IEnumerable<View> Children => pages.Values.Select(p => p.view).Where(v => v != null);

        internal override IEnumerable<View> ShownChildren =>
            pages.TryGetValue(CurrentItem, out var p) && p.view != null && p.view.Visibility == ViewStates.Visible ? new[] { p.view } : new View[0];

        internal override string Describe() => adapter == null ? null : "page " + CurrentItem;

        void DataChanged()
        {
            // Only POSITION_NONE (-2) is handled here, while Android also moves a page that the
            // adapter reports at a new position.
            foreach (var kv in pages.ToList())
                if (adapter.GetItemPosition(kv.Value.page) == -2) DestroyPage(kv.Key);
            RequestPopulate();
        }

        void RequestPopulate()
        {
            if (populateRequested) return;
            populateRequested = true;
            if (Session.Current == null) { populateRequested = false; Populate(); return; }
            Session.Current.Post(() => { populateRequested = false; Populate(); });
        }

        void Populate()
        {
            if (adapter == null) return;
            int limit = Math.Max(1, OffscreenPageLimit), count = adapter.Count;
            foreach (var i in pages.Keys.Where(i => i >= count || Math.Abs(i - CurrentItem) > limit).ToList()) DestroyPage(i);
            for (int i = Math.Max(0, CurrentItem - limit); i < count && i <= CurrentItem + limit; i++)
            {
                if (pages.ContainsKey(i)) continue;
                pages[i] = (null, null);
                var page = adapter.CreatePage(this, i, out var view);
                if (view != null) view.Parent = this;
                pages[i] = (page, view);
            }
        }

        void DestroyPage(int i)
        {
            var (page, view) = pages[i];
            pages.Remove(i);
            if (view != null) view.Parent = null;
            if (page != null) adapter?.DestroyPage(page);
        }
    }
}

namespace Android.Support.V4.Widget
{
    using View = global::Android.Views.View;

    public class DrawerLayout : ViewGroup
    {
        IDrawerListener listener;
        readonly HashSet<View> open = new HashSet<View>();

        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context) { }

        public void SetDrawerListener(IDrawerListener listener) => this.listener = listener;
        public void CloseDrawers() { foreach (var d in open.ToList()) Close(d); }
        public void CloseDrawer(View drawerView) => Close(Drawer(drawerView));

        public interface IDrawerListener
        {
            void OnDrawerClosed(View drawerView);
            void OnDrawerOpened(View drawerView);
            void OnDrawerSlide(View drawerView, float slideOffset);
            void OnDrawerStateChanged(int newState);
        }

        internal bool IsDrawer(View v)
        {
            var g = v.LayoutGravity ?? "";
            return v.Parent == this && new[] { "start", "left", "end", "right" }.Any(g.Contains);
        }

        View Drawer(View v) => v != null && IsDrawer(v) ? v : throw new ArgumentException("View " + v + " is not a sliding drawer");

        /// <summary>
        /// Opens at once with OnDrawerOpened and never calls OnDrawerSlide or OnDrawerStateChanged,
        /// while on a device the drawer slides open and reports its progress and states first.
        /// </summary>
        internal void Toggle()
        {
            var drawer = children.FirstOrDefault(IsDrawer);
            if (drawer == null) return;
            if (open.Contains(drawer)) Close(drawer);
            else if (open.Add(drawer)) listener?.OnDrawerOpened(drawer);
        }

        // As on a device, a closing drawer still counts as open until its slide ends, after the current handler.
        void Close(View drawer)
        {
            if (open.Contains(drawer)) AndroidHost.Session.Current.Post(() => { if (open.Remove(drawer)) listener?.OnDrawerClosed(drawer); });
        }

        internal override IEnumerable<View> ShownChildren => base.ShownChildren.Where(c => !IsDrawer(c) || open.Contains(c));
        internal override string Describe() => open.Count > 0 ? "(drawer open)" : null;
    }
}

namespace Android.Support.V7.App
{
    using Android.Support.V4.Widget;
    using View = global::Android.Views.View;

    public class AppCompatActivity : global::Android.Support.V4.App.FragmentActivity
    {
        ActionBar actionBar;

        /// <summary>
        /// The toolbar is ignored and nothing becomes the action bar, while Android makes the
        /// toolbar act as it.
        /// </summary>
        public void SetSupportActionBar(global::Android.Support.V7.Widget.Toolbar toolbar) => actionBar ??= new ActionBar();
        public ActionBar SupportActionBar => actionBar ??= new ActionBar();

        internal override bool HasHomeButton => actionBar != null && (actionBar.HomeAsUp || actionBar.HomeEnabled);
    }

    public class ActionBarActivity : AppCompatActivity { }

    public class ActionBar : Java.Lang.Object
    {
        internal bool HomeAsUp, HomeEnabled;
        internal ActionBar() { }
        public void SetHomeButtonEnabled(bool enabled) => HomeEnabled = enabled;
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => HomeAsUp = showHomeAsUp;
        public void SetDisplayShowTitleEnabled(bool showTitle) { }
    }

    public class ActionBarDrawerToggle : Java.Lang.Object, DrawerLayout.IDrawerListener
    {
        readonly DrawerLayout drawerLayout;

        public ActionBarDrawerToggle(global::Android.App.Activity activity, DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            this.drawerLayout = drawerLayout;
        }

        public virtual void OnDrawerOpened(View drawerView) { }
        public virtual void OnDrawerClosed(View drawerView) { }
        public virtual void OnDrawerSlide(View drawerView, float slideOffset) { }
        public virtual void OnDrawerStateChanged(int newState) { }
        /// <summary>
        /// Empty here, while Android updates the drawer indicator to match the drawer's state.
        /// </summary>
        public virtual void SyncState() { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }

        // The home (hamburger) item opens or closes the drawer.
        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item == null || item.ItemId != global::Android.Resource.Id.Home) return false;
            drawerLayout?.Toggle();
            return true;
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context) { }
    }
}

namespace Android.Support.Design.Widget { public static class StandInMarker { } }
