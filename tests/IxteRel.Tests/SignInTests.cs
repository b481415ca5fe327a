using Xunit;

namespace IxteRel.Tests
{
    /// <summary>The first screen: version label, sign-in and setting the app PIN.</summary>
    public class SignInTests
    {
        [Fact]
        public void VersionLabelComesFromTheServiceAndOfflineShowsNetworkError()
        {
            using var app = new AppSession();
            Assert.Contains("versionNumberlbl: TextView \"Simplicity " + app.Store.ApplicationVersion + "\"", app.Device.Screen());

            app.Device.Network(false);
            app.Device.Home();
            Assert.Contains("\"Network Error. Please try again in a few moments.\"", app.Device.Open());
        }

        [Fact]
        public void SignInRefusesMissingOrWrongCredentialsAndLockedOrUnverifiedMembers()
        {
            using var app = new AppSession();
            Assert.Contains("\"Please input valid Username and Password.\"", app.Device.Tap("btnSign"));
            app.Device.Press("OK");

            Assert.Contains("\"The User Name or Password you entered does not match our records.\"", app.SignIn("jdoe", "Wrong1!x"));
            app.Device.Press("OK");

            Assert.Contains("\"Your account is Locked. Please contact 1-800-555-0100 for assistance.\"", app.SignIn("rlocke", "L0cked!Out"));
            app.Device.Press("OK");

            Assert.Contains("\"Account has already been created and awaiting for verification.\"", app.SignIn("msmith", "Welc0me#2026"));
            Assert.Equal("HomeActivity", app.Top);
        }

        [Fact]
        public void GoodSignInStoresMemberAndTokenAndAsksForPin()
        {
            using var app = new AppSession();
            app.SignIn("jdoe", "Passw0rd!");

            Assert.Equal("SetAppPasscodeActivity", app.Top);
            Assert.Contains("\"M100234-01\"", app.Prefs.GetString("MemberDetails", ""));
            Assert.Equal("jdoe", app.Store.MemberForToken(app.Prefs.GetString("AuthToken", ""))["userName"].ToString());
        }

        [Fact]
        public void SetPinChecksEachFieldThenStoresItAndGoesOn()
        {
            using var app = new AppSession();
            app.SignIn("jdoe", "Passw0rd!");
            string Submit(string pin, string confirm)
            {
                app.Device.Type("etSetpasscode", pin);
                app.Device.Type("etConfirmPasscode", confirm);
                string screen = app.Device.Tap("btnSetPasscode");
                if (app.Device.TopDialog != null) app.Device.Press("OK");
                return screen;
            }

            Assert.Contains("\"Please provide PIN.\"", Submit("", ""));
            Assert.Contains("\"Please provide four digit PIN.\"", Submit("12", ""));
            Assert.Contains("\"Please provide Confirm PIN.\"", Submit("1234", ""));
            Assert.Contains("\"Please provide four digit Confirm PIN.\"", Submit("1234", "12"));
            Assert.Contains("\"PIN does not match.\"", Submit("1234", "4321"));

            Submit("2468", "2468");
            Assert.Equal("2468", app.Prefs.GetString("Passcode", ""));
            Assert.Equal("LandingActivity", app.Top);
        }
    }
}
