// Stand-in for the Android host: Android.App (Activity, Application, fragments and the [Activity] attribute).
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidHost;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        LayoutInflater layoutInflater;
        MenuInflater menuInflater;
        readonly Dictionary<int, Dialog> managedDialogs = new Dictionary<int, Dialog>();

        public Activity() { }

        public Intent Intent { get; set; } = new Intent();
        public LayoutInflater LayoutInflater => layoutInflater ??= new LayoutInflater(this);
        public MenuInflater MenuInflater => menuInflater ??= new MenuInflater(this);
        /// <summary>
        /// This stub builds a new FragmentManager on every read, whereas Android returns the
        /// activity's one manager each time.
        /// </summary>
        public FragmentManager FragmentManager => new FragmentManager(this);

        public void SetContentView(int layoutResID) => ContentView = LayoutInflater.Inflate(layoutResID, null);
        public View FindViewById(int id) => ContentView?.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public override void StartActivity(Intent intent) => Sess.RequestStart(intent, this, -1);
        public void StartActivityForResult(Intent intent, int requestCode) => Sess.RequestStart(intent, this, requestCode);
        public void SetResult(Result resultCode) => SetResult(resultCode, null);
        public void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }
        public void Finish() => Sess.RequestFinish(this);
        public void FinishAffinity() => Sess.RequestFinishAffinity(this);

        public void ShowDialog(int id)
        {
            if (!managedDialogs.TryGetValue(id, out var dialog))
            {
                dialog = OnCreateDialog(id);
                if (dialog == null) return;
                managedDialogs[id] = dialog;
            }
            dialog.Show();
        }

        protected virtual Dialog OnCreateDialog(int id) => null;
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnRestart() { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnBackPressed() => Finish();
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnConfigurationChanged(Configuration newConfig) { }

        // Host side: state kept by the activity stack and the device.
        internal Session Session;
        internal bool Created, Started, Resumed, Stopped, Finishing, Destroyed;
        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal readonly List<(int, Result, Intent)> PendingResults = new List<(int, Result, Intent)>();
        internal View ContentView;
        internal readonly List<Dialog> Dialogs = new List<Dialog>();
        internal PopupMenu Popup;
        internal MenuImpl OptionsMenu;
        internal bool OptionsMenuCreated;
        internal readonly List<IHostedFragment> Fragments = new List<IHostedFragment>();

        Session Sess => Session ?? Session.Current;
        internal override Assembly AppAssembly => GetType().Assembly;
        internal virtual bool HasHomeButton => false;

        internal static Activity OwnerOf(Context context) => context as Activity ?? Session.Current?.Top;

        /// <summary>
        /// This stub always passes a null Bundle, whereas Android passes the saved state when it
        /// recreates an activity.
        /// </summary>
        internal void CallOnCreate() => OnCreate(null);
        internal void CallOnRestart() => OnRestart();
        internal void CallOnStart() => OnStart();
        internal void CallOnResume() => OnResume();
        internal void CallOnPause() => OnPause();
        internal void CallOnStop() => OnStop();
        internal void CallOnDestroy() => OnDestroy();
        internal void CallOnActivityResult(int code, Result result, Intent data) => OnActivityResult(code, result, data);

        // The options menu, made the first time the screen needs it.
        internal MenuImpl EnsureOptionsMenu()
        {
            if (OptionsMenuCreated) return OptionsMenu;
            OptionsMenuCreated = true;
            var menu = new MenuImpl();
            if (OnCreateOptionsMenu(menu)) OptionsMenu = menu;
            return OptionsMenu;
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly Activity Activity;
        internal FragmentManager(Activity activity) { Activity = activity; }
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(Activity);
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        internal readonly Activity Activity;
        internal FragmentTransaction(Activity activity) { Activity = activity; }
    }

    // What a hosting activity tells its fragments.
    internal interface IHostedFragment
    {
        void HostResumed();
        void HostPaused();
    }

    // The fragment lifecycle both fragment kinds share: Android.App.Fragment and the support
    // library's Fragment differ only in the activity that hosts them.
    public abstract class HostedFragment<THost> : Java.Lang.Object, IHostedFragment where THost : Activity
    {
        bool resumed, added;
        internal View RootView;

        public THost Activity { get; private set; }
        public bool IsVisible => added && RootView != null && RootView.Visibility == ViewStates.Visible;

        public void StartActivity(Intent intent) =>
            (Activity ?? throw new InvalidOperationException("Fragment not attached to an activity")).StartActivity(intent);

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }

        internal void Attach(THost host, ViewGroup container, Action beforeView = null)
        {
            Activity = host;
            added = true;
            if (!host.Fragments.Contains(this)) host.Fragments.Add(this);
            OnCreate(null);
            beforeView?.Invoke();
            RootView = OnCreateView(host.LayoutInflater, container, null);
            OnActivityCreated(null);
            if (host.Resumed) ((IHostedFragment)this).HostResumed();
        }

        internal void Detach()
        {
            ((IHostedFragment)this).HostPaused();
            added = false;
            Activity?.Fragments.Remove(this);
        }

        void IHostedFragment.HostResumed() { if (!resumed && added) { resumed = true; OnResume(); } }
        void IHostedFragment.HostPaused() { if (resumed) { resumed = false; OnPause(); } }
    }

    public class Fragment : HostedFragment<Activity>
    {
        public Fragment() { }

        public FragmentManager FragmentManager => Activity?.FragmentManager;
    }

    public class DialogFragment : Fragment
    {
        public DialogFragment() { }

        public Dialog Dialog { get; private set; }
        public bool ShowsDialog { get; set; } = true;

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        /// <summary>
        /// This stub ignores the tag and attaches and shows the dialog at once, whereas Android
        /// adds it with the tag and commits the transaction.
        /// </summary>
        public int Show(FragmentTransaction transaction, string tag)
        {
            var host = transaction.Activity;
            Attach(host, null, () => Dialog = OnCreateDialog(null));
            if (Dialog != null)
            {
                if (RootView != null) Dialog.Content = RootView;
                Dialog.Dismissed = Detach;
                Dialog.Show();
            }
            // This stub always returns 0, whereas Android returns the commit result, which is a
            // negative number when the transaction was not added to the back stack.
            return 0;
        }

        public void Dismiss()
        {
            if (Dialog != null) Dialog.Dismiss(); else Detach();
        }
    }
}

namespace Android.App.Admin { public static class StandInMarker { } }
