// Stand-in for the Android host: the system side (UI thread, activity stack, resources, preferences storage).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.Json;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;

namespace AndroidHost
{
    // The one UI thread: a single-threaded SynchronizationContext with a work queue and an idle test.
    internal sealed class UiLoop : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback cb, object state)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly object gate = new object();
        readonly Thread thread;
        int pending, outstanding;
        internal Action<Exception> OnError = e => { };

        internal UiLoop()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "android-ui" };
            thread.Start();
        }

        internal bool IsUiThread => Thread.CurrentThread == thread;

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var (cb, state) in queue.GetConsumingEnumerable())
            {
                try { cb(state); }
                catch (Exception e) { OnError(e); }
                finally { lock (gate) { pending--; Monitor.PulseAll(gate); } }
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (gate) pending++;
            try { queue.Add((d, state)); }
            catch (InvalidOperationException) { lock (gate) { pending--; Monitor.PulseAll(gate); } }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (!Invoke(() => d(state), Timeout.InfiniteTimeSpan)) throw new TimeoutException();
        }

        // Runs the action on the UI thread and waits for it; false when it did not run within the time limit.
        internal bool Invoke(Action action, TimeSpan limit)
        {
            if (IsUiThread) { action(); return true; }
            var done = new ManualResetEventSlim();
            ExceptionDispatchInfo error = null;
            Post(_ =>
            {
                try { action(); }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                finally { done.Set(); }
            }, null);
            if (!done.Wait(limit)) return false;
            error?.Throw();
            return true;
        }

        public override void OperationStarted() { lock (gate) outstanding++; }
        public override void OperationCompleted() { lock (gate) { outstanding--; Monitor.PulseAll(gate); } }
        public override SynchronizationContext CreateCopy() => this;

        internal bool WaitIdle(TimeSpan limit)
        {
            if (IsUiThread) return true;
            var end = DateTime.UtcNow + limit;
            lock (gate)
            {
                while (pending > 0 || outstanding > 0)
                {
                    var left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(gate, left)) return pending == 0 && outstanding == 0;
                }
                return true;
            }
        }

        internal void Stop() => queue.CompleteAdding();
    }

    // One run of the app: its activity stack and what the device shows besides the activities.
    internal sealed class Session
    {
        internal static Session Current;
        internal readonly Assembly App;
        internal readonly UiLoop Loop = new UiLoop();
        internal readonly List<Activity> Stack = new List<Activity>();
        internal readonly List<string> Toasts = new List<string>();
        internal readonly List<Intent> OutsideIntents = new List<Intent>();
        internal bool Background;
        internal bool NetworkOn = true;
        internal string LastCrash;

        internal Session(Assembly app)
        {
            App = app;
            Loop.OnError = Crash;
        }

        internal Activity Top => Stack.Count > 0 ? Stack[Stack.Count - 1] : null;

        internal void Crash(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            LastCrash = e.GetType().FullName + ": " + e.Message;
            Console.Error.WriteLine("CRASH " + e);
            Android.Runtime.AndroidEnvironment.Raise(e);
        }

        internal void Post(Action action) => Loop.Post(_ => action(), null);

        // Asks the UI loop to run this when the current callback has returned, as Android does with transitions.
        internal void RequestStart(Intent intent, Activity caller, int requestCode)
        {
            // An intent with no component class is only recorded here and nothing starts, while
            // Android resolves it against the installed apps and throws ActivityNotFoundException
            // when none of them matches.
            if (intent.ComponentType == null)
            {
                OutsideIntents.Add(intent);
                return;
            }
            if (!typeof(Activity).IsAssignableFrom(intent.ComponentType) || intent.ComponentType.IsAbstract)
                throw new ActivityNotFoundException("Unable to find explicit activity class " + intent.ComponentType.FullName);
            Post(() => Start(intent, caller, requestCode));
        }

        internal void RequestFinish(Activity a)
        {
            if (a.Finishing) return;
            a.Finishing = true;
            Post(() => { Finish(a); Settle(); });
        }

        internal void RequestFinishAffinity(Activity a)
        {
            int at = Stack.IndexOf(a);
            // Every activity below this one on the stack is finished, whatever its affinity, and
            // an activity that is not on the stack is finished alone; Android's finishAffinity
            // stops only at activities that share this one's affinity.
            var doomed = at < 0 ? new List<Activity> { a } : Stack.Take(at + 1).Reverse().ToList();
            foreach (var x in doomed) x.Finishing = true;
            Post(() => { foreach (var x in doomed) Finish(x); Settle(); });
        }

        void Start(Intent intent, Activity caller, int requestCode)
        {
            if (Top != null) Pause(Top);
            Activity a;
            try { a = (Activity)Activator.CreateInstance(intent.ComponentType); }
            catch (TargetInvocationException e) when (e.InnerException != null) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
            a.Session = this;
            a.Intent = new Intent(intent);
            a.Caller = caller;
            a.RequestCode = requestCode;
            Stack.Add(a);
            a.Created = true;
            a.CallOnCreate();
            Settle();
        }

        void Finish(Activity a)
        {
            if (a.Destroyed) return;
            bool wasOnTop = a == Top;
            Pause(a);
            Stack.Remove(a);
            if (a.Caller != null && a.RequestCode >= 0 && !a.Caller.Destroyed)
                a.Caller.PendingResults.Add((a.RequestCode, a.ResultCode, a.ResultData));
            if (wasOnTop) Settle();
            Stop(a);
            Destroy(a);
        }

        // Brings the states in line: the top activity started and resumed, the ones it covers stopped.
        internal void Settle()
        {
            var top = Top;
            if (top == null || Background || top.Finishing) return;
            if (!top.Started)
            {
                if (top.Stopped) top.CallOnRestart();
                top.Started = true;
                top.Stopped = false;
                top.CallOnStart();
            }
            while (top.PendingResults.Count > 0)
            {
                var (code, result, data) = top.PendingResults[0];
                top.PendingResults.RemoveAt(0);
                top.CallOnActivityResult(code, result, data);
            }
            if (!top.Resumed && top == Top && !top.Finishing)
            {
                top.Resumed = true;
                top.CallOnResume();
                foreach (var f in top.Fragments.ToList()) f.HostResumed();
            }
            foreach (var a in Stack.ToList())
                if (a != Top && a.Started && Top.Started) Stop(a);
        }

        internal void Pause(Activity a)
        {
            if (!a.Resumed) return;
            a.Resumed = false;
            foreach (var f in a.Fragments.ToList()) f.HostPaused();
            a.CallOnPause();
        }

        internal void Stop(Activity a)
        {
            Pause(a);
            if (!a.Started) return;
            a.Started = false;
            a.Stopped = true;
            a.CallOnStop();
        }

        void Destroy(Activity a)
        {
            a.Destroyed = true;
            a.Popup = null;
            foreach (var d in a.Dialogs.ToList()) d.Dismiss();
            a.CallOnDestroy();
        }

        internal void GoHome()
        {
            Background = true;
            if (Top != null) Stop(Top);
        }

        internal void Open()
        {
            Background = false;
            if (Stack.Count == 0) Start(new Intent(Application.Context, MainLauncher(App)), null, -1);
            else Settle();
        }

        internal void Shutdown()
        {
            Loop.Invoke(() =>
            {
                foreach (var a in Stack.AsEnumerable().Reverse().ToList())
                {
                    try { Stop(a); Destroy(a); } catch (Exception) { }
                }
                Stack.Clear();
            }, TimeSpan.FromSeconds(10));
            Loop.Stop();
        }

        internal static Type MainLauncher(Assembly app)
        {
            foreach (var t in AppResources.TypesOf(app))
            {
                var attr = t.GetCustomAttribute<ActivityAttribute>();
                if (attr != null && attr.MainLauncher && typeof(Activity).IsAssignableFrom(t)) return t;
            }
            throw new InvalidOperationException("No [Activity(MainLauncher = true)] class in " + app.GetName().Name);
        }
    }

    // The app's resources: its Resource class (found by reflection) and its embedded layout, menu and values files.
    internal sealed class AppResources
    {
        static readonly Dictionary<Assembly, AppResources> cache = new Dictionary<Assembly, AppResources>();
        readonly Assembly asm;
        readonly Dictionary<string, Dictionary<int, string>> byKind = new Dictionary<string, Dictionary<int, string>>();
        readonly Dictionary<string, int> idByName = new Dictionary<string, int>();
        readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        readonly Dictionary<string, string> files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal static AppResources For(Assembly asm)
        {
            lock (cache)
            {
                if (!cache.TryGetValue(asm, out var r)) cache[asm] = r = new AppResources(asm);
                return r;
            }
        }

        internal static AppResources For(Context context) => For(context?.AppAssembly ?? Session.Current.App);

        internal static IEnumerable<Type> TypesOf(Assembly asm)
        {
            try { return asm.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        AppResources(Assembly asm)
        {
            this.asm = asm;
            var res = TypesOf(asm).Where(t => t.Name == "Resource" && t.DeclaringType == null && t.GetNestedType("Id") != null)
                .OrderBy(t => t.Namespace == asm.GetName().Name ? 0 : 1).FirstOrDefault();
            foreach (var kind in new[] { "Layout", "Id", "String", "Menu" })
            {
                var map = new Dictionary<int, string>();
                byKind[kind] = map;
                var nested = res?.GetNestedType(kind);
                if (nested == null) continue;
                foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    int value = (int)f.GetValue(null);
                    map.TryAdd(value, f.Name);
                    if (kind == "Id") idByName[f.Name] = value;
                }
            }
            foreach (var name in asm.GetManifestResourceNames()) files[name] = name;
            foreach (var name in files.Keys.Where(n => n.StartsWith("values/", StringComparison.OrdinalIgnoreCase)))
                foreach (var e in Load(name).Descendants("string"))
                    strings[(string)e.Attribute("name")] = Unescape(e.Value);
        }

        static string Unescape(string s)
        {
            s = System.Text.RegularExpressions.Regex.Replace(s.Trim(), @"\s+", " ");
            return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\'", "'").Replace("\\\"", "\"");
        }

        XElement Load(string file)
        {
            using var stream = asm.GetManifestResourceStream(files[file]);
            return XDocument.Load(stream).Root;
        }

        internal string Name(string kind, int id) => byKind[kind].TryGetValue(id, out var n) ? n : null;
        internal int? IdValue(string name) => idByName.TryGetValue(name, out var v) ? v : (int?)null;

        internal string GetString(int id)
        {
            var name = Name("String", id);
            if (name != null && strings.TryGetValue(name, out var s)) return s;
            throw new Resources.NotFoundException("String resource ID #0x" + id.ToString("x"));
        }

        // "@string/x" → the string; other values as written.
        internal string Text(string raw)
        {
            if (raw == null || !raw.StartsWith("@string/")) return raw;
            var name = raw.Substring(8);
            if (strings.TryGetValue(name, out var s)) return s;
            throw new Resources.NotFoundException("String resource " + raw);
        }

        // The root element of layout/<name>.axml (or a menu file); null when there is no such file.
        internal XElement Xml(string folder, string name)
        {
            foreach (var ext in new[] { ".axml", ".xml" })
                if (files.ContainsKey(folder + "/" + name + ext)) return Load(folder + "/" + name + ext);
            return null;
        }

        internal XElement Layout(int id)
        {
            var name = Name("Layout", id) ?? throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x") + " is not a layout");
            return Xml("layout", name) ?? throw new Resources.NotFoundException("Layout file layout/" + name + ".axml is not in the app");
        }

        // A menu id, or a layout id whose file has a <menu> root.
        internal XElement Menu(int id)
        {
            var name = Name("Menu", id);
            var root = name != null ? Xml("menu", name) : null;
            if (root == null && (name = Name("Layout", id)) != null) root = Xml("layout", name) ?? Xml("menu", name);
            if (root == null) throw new Resources.NotFoundException("Menu resource ID #0x" + id.ToString("x"));
            if (root.Name.LocalName != "menu") throw new Android.Views.InflateException("Expecting menu, got " + root.Name.LocalName);
            return root;
        }
    }

    // Shared preferences: one JSON file per name under ANDROID_DATA, changes visible at once.
    internal sealed class Prefs : ISharedPreferences
    {
        static readonly Dictionary<string, Prefs> open = new Dictionary<string, Prefs>();
        readonly string file;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal static string DataDir
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("ANDROID_DATA");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".android-standin");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        internal static void Reset() { lock (open) open.Clear(); }

        internal static Prefs Get(string name)
        {
            lock (open)
            {
                // Values are kept in a JSON file per name, where Android writes
                // shared_prefs/<name>.xml in the app's data folder.
                if (!open.TryGetValue(name, out var p)) open[name] = p = new Prefs(Path.Combine(DataDir, "shared_prefs", name + ".json"));
                return p;
            }
        }

        internal static string DeviceId()
        {
            var path = Path.Combine(DataDir, "device_id");
            if (!File.Exists(path)) File.WriteAllText(path, Guid.NewGuid().ToString("N").Substring(0, 16));
            return File.ReadAllText(path).Trim();
        }

        Prefs(string file)
        {
            this.file = file;
            if (!File.Exists(file)) return;
            foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)))
                values[kv.Key] = kv.Value.ValueKind switch
                {
                    JsonValueKind.True => true,
                    JsonValueKind.False => false,
                    JsonValueKind.Number => kv.Value.GetInt64(),
                    JsonValueKind.Null => null,
                    _ => kv.Value.GetString(),
                };
        }

        /// <summary>
        /// In this getter and GetBoolean, a stored value of another type gives back the default.
        /// Android's SharedPreferences throws ClassCastException when the stored value is not of
        /// the requested type.
        /// </summary>
        public string GetString(string key, string defValue)
        {
            lock (values) return values.TryGetValue(key, out var v) && v is string s ? s : defValue;
        }

        public bool GetBoolean(string key, bool defValue)
        {
            lock (values) return values.TryGetValue(key, out var v) && v is bool b ? b : defValue;
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        void Save(Dictionary<string, object> changes)
        {
            lock (values)
            {
                foreach (var kv in changes) values[kv.Key] = kv.Value;
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
            }
        }

        sealed class Editor : ISharedPreferencesEditor
        {
            readonly Prefs prefs;
            readonly Dictionary<string, object> changes = new Dictionary<string, object>();
            internal Editor(Prefs prefs) { this.prefs = prefs; }
            public ISharedPreferencesEditor PutString(string key, string value) { changes[key] = value; return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) { changes[key] = value; return this; }
            /// <summary>
            /// This writes the file before returning, whereas Android's apply() changes memory at
            /// once and writes to disk in the background.
            /// </summary>
            public void Apply() => prefs.Save(changes);
            /// <summary>
            /// This returns true or throws when the write fails, while Android's commit() returns
            /// false when the values could not be written.
            /// </summary>
            public bool Commit() { prefs.Save(changes); return true; }
        }
    }
}
