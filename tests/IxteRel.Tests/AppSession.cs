using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using AndroidHost;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using SimplicityApi;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxteRel.Tests
{
    /// <summary>
    /// One run of the app as a user meets it: the service stand-in on a free loopback port with
    /// its seeded data, a fresh ANDROID_DATA, and HomeActivity started on the stand-in device.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        readonly WebApplication api;
        readonly string folder;
        (string Route, int Status) failing;

        public Device Device { get; }
        public MemberStore Store { get; }
        public string Outbox { get; }

        public AppSession()
        {
            folder = Path.Combine(Path.GetTempPath(), "ixterel-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Outbox = Path.Combine(folder, "outbox");
            Environment.SetEnvironmentVariable("DOTNET_hostBuilder__reloadConfigOnChange", "false");
            api = ApiServer.Create(new[] { "--urls", "http://127.0.0.1:0" }, Path.Combine(AppContext.BaseDirectory, "data.json"), Outbox);
            api.Use(async (ctx, next) =>
            {
                var (route, status) = failing;
                if (route == null || !ctx.Request.Path.Value.EndsWith("/" + route, StringComparison.OrdinalIgnoreCase)) await next();
                else if (status == 0) ctx.Abort();
                else ctx.Response.StatusCode = status;
            });
            api.StartAsync().GetAwaiter().GetResult();
            Store = api.Services.GetRequiredService<MemberStore>();
            string url = api.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            Environment.SetEnvironmentVariable("SIMPLICITY_API_URL", url);
            Environment.SetEnvironmentVariable("ANDROID_DATA", Path.Combine(folder, "android"));
            Device = Device.Launch(typeof(HomeActivity).Assembly);
        }

        /// <summary>
        /// From now on the service answers calls to this route ("Controller/Action" or "token")
        /// with the status, and with status 0 drops the connection; null ends it.
        /// </summary>
        public void Fail(string route, int status = 500) => failing = (route, status);

        /// <summary>
        /// The screen after a call the service failed: the progress dialog is closed, nothing
        /// crashed, and the screen's alert shows the network error under this title.
        /// </summary>
        public static void AssertNetworkError(string screen, string title = "Error!")
        {
            Assert.DoesNotContain("progress:", screen);
            Assert.DoesNotContain("CRASH", screen);
            Assert.Contains("dialog: \"" + title + "\" \"Network Error, Please try again in a few moments.\"", screen);
        }

        /// <summary>Types the credentials on the sign-in screen and taps Sign In.</summary>
        public string SignIn(string user, string password)
        {
            Device.Type("editUserName", user);
            Device.Type("editpassWord", password);
            return Device.Tap("btnSign");
        }

        /// <summary>Signs in and sets the app PIN, which lands on the home screen.</summary>
        public string SignInToLanding(string user, string password, string pin = "2468")
        {
            SignIn(user, password);
            Device.Type("etSetpasscode", pin);
            Device.Type("etConfirmPasscode", pin);
            return Device.Tap("btnSetPasscode");
        }

        /// <summary>Signs in, sets the PIN and opens My Profile from the drawer.</summary>
        public AppSession SignInToProfile(string user, string password)
        {
            SignInToLanding(user, password);
            Device.Menu("home");
            Device.Item("leftDrawer", 1);
            Assert.Equal("MyProfileActivity", Top);
            return this;
        }

        /// <summary>The text of the PDF the document viewer on this screen was given, as the service serves it.</summary>
        public string Document(string screen)
        {
            Assert.Equal("DocumentViewerActivity", Top);
            string id = Regex.Match(screen, @"web: \S+url=http%3A%2F%2F127\.0\.0\.1%3A\d+%2Fdocs%2F(\w+)\.pdf").Groups[1].Value;
            lock (Store.Sync) return Encoding.Latin1.GetString(Store.Document(id));
        }

        public ISharedPreferences Prefs => Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);

        public string Top => Device.TopActivity?.GetType().Name;

        public void Dispose()
        {
            api.StopAsync().GetAwaiter().GetResult();
            api.DisposeAsync().AsTask().GetAwaiter().GetResult();
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }
    }
}
