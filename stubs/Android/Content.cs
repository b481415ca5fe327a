// Stand-in for the Android host: Android.Content (+ .PM, .Res), Android.OS, Android.Runtime, Android.Util, Android.Net, Android.Provider and the Android root classes.
using System;
using System.Collections.Generic;
using System.Reflection;
using AndroidHost;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";

        internal virtual Assembly AppAssembly => Session.Current?.App ?? GetType().Assembly;

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => Prefs.Get(name);

        public virtual void StartActivity(Intent intent) => Session.Current.RequestStart(intent, this as Android.App.Activity, -1);

        public string GetString(int resId) => AppResources.For(this).GetString(resId);

        /// <summary>
        /// This stub provides only the connectivity service and returns null for every other name,
        /// whereas Android returns the matching system service.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) =>
            name == ConnectivityService ? new Android.Net.ConnectivityManager() : null;

        public ContentResolver ContentResolver => new ContentResolver();
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionDial = "android.intent.action.DIAL";
        readonly Dictionary<string, string> extras = new Dictionary<string, string>();
        internal Type ComponentType;

        public Intent() { }
        public Intent(Context packageContext, Type type) { ComponentType = type; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        internal Intent(Intent other)
        {
            ComponentType = other.ComponentType;
            Action = other.Action;
            Data = other.Data;
            foreach (var kv in other.extras) extras[kv.Key] = kv.Value;
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }

        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public string GetStringExtra(string name) => extras.TryGetValue(name, out var v) ? v : null;

        public override string ToString() =>
            ComponentType != null ? ComponentType.Name : (Action + " " + Data).Trim();
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        void Apply();
        bool Commit();
    }

    public enum FileCreationMode { Private = 0 }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public class ContentResolver : Java.Lang.Object { internal ContentResolver() { } }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Portrait = 1 }

    [Flags]
    public enum ConfigChanges { Keyboard = 16, KeyboardHidden = 32, Orientation = 128, ScreenSize = 1024 }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object { }

    public class Resources : Java.Lang.Object
    {
        internal Resources() { }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object { }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception exception) { Exception = exception; }
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        internal static void Raise(Exception e)
        {
            try { UnhandledExceptionRaiser?.Invoke(null, new RaiseThrowableEventArgs(e)); }
            catch (Exception) { }
        }
    }
}

namespace Android.Util
{
    public interface IAttributeSet { }
}

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object
    {
        public static Uri Parse(string uriString) => new StringUri(uriString);

        sealed class StringUri : Uri
        {
            readonly string text;
            internal StringUri(string text) { this.text = text ?? ""; }
            public override string ToString() => text;
        }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        internal ConnectivityManager() { }
        public NetworkInfo ActiveNetworkInfo => Session.Current?.NetworkOn != false ? new NetworkInfo() : null;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo() { }
        public bool IsConnected => Session.Current?.NetworkOn != false;
    }
}

namespace Android.Provider
{
    public sealed class Settings
    {
        Settings() { }

        public sealed class Secure
        {
            Secure() { }
            public const string AndroidId = "android_id";
            /// <summary>
            /// This stub answers only android_id, with a device id kept in its preferences, and
            /// returns null for every other setting name, whereas Android returns the stored value
            /// of that secure setting.
            /// </summary>
            public static string GetString(Android.Content.ContentResolver resolver, string name) =>
                name == AndroidId ? Prefs.DeviceId() : null;
        }
    }
}

namespace Android
{
    public sealed class Resource
    {
        Resource() { }

        public sealed class Id
        {
            Id() { }
            public const int Home = 16908332;
        }

        public sealed class Layout
        {
            Layout() { }
            public const int SimpleListItem1 = 17367043;
        }

        public sealed class Drawable
        {
            Drawable() { }
            public const int ButtonDefault = 17301508;
        }
    }

    public sealed class Manifest
    {
        Manifest() { }
    }
}

namespace Android.Telephony { public static class StandInMarker { } }
namespace Android.Telecom { public static class StandInMarker { } }
namespace Android.Security.Keystore { public static class StandInMarker { } }
