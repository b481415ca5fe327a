/*
 * Exercises the first screen of the app through an `AppSession`: the version label, sign-in
 * results for different seeded members, setting the PIN, and how sign-in, registration and version
 * requests behave when they fail. The checks read screen text and also the session's preferences
 * and store.
 */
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
            // The label is "Simplicity " followed by the version held in the store.
            Assert.Contains("versionNumberlbl: TextView \"Simplicity " + app.Store.ApplicationVersion + "\"", app.Device.Screen());

            app.Device.Network(false);
            app.Device.Home();
            // Going home and opening the app again while offline shows the network error at
            // launch.
            Assert.Contains("\"Network Error. Please try again in a few moments.\"", app.Device.Open());
        }

        [Fact]
        public void SignInRefusesMissingOrWrongCredentialsAndLockedOrUnverifiedMembers()
        {
            using var app = new AppSession();
            // Tapping sign-in with empty fields shows an alert before any credentials are checked.
            Assert.Contains("\"Please input valid Username and Password.\"", app.Device.Tap("btnSign"));
            app.Device.Press("OK");

            Assert.Contains("\"The User Name or Password you entered does not match our records.\"", app.SignIn("jdoe", "Wrong1!x"));
            app.Device.Press("OK");

            Assert.Contains("\"Your account is Locked. Please contact 1-800-555-0100 for assistance.\"", app.SignIn("rlocke", "L0cked!Out"));
            app.Device.Press("OK");

            Assert.Contains("\"Account has already been created and awaiting for verification.\"", app.SignIn("msmith", "Welc0me#2026"));
            // The alert is still open at this point, and the screen under it is still
            // HomeActivity.
            Assert.Equal("HomeActivity", app.Top);
        }

        [Fact]
        public void GoodSignInStoresMemberAndTokenAndAsksForPin()
        {
            using var app = new AppSession();
            app.SignIn("jdoe", "Passw0rd!");

            Assert.Equal("SetAppPasscodeActivity", app.Top);
            Assert.Contains("\"M100234-01\"", app.Prefs.GetString("MemberDetails", ""));
            // The password key holds an empty string; the null default would have been returned if
            // the key were missing.
            Assert.Equal("", app.Prefs.GetString("Password", null));
            // The stored token resolves back to jdoe in the store.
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
                // OK is pressed only when an alert appears, so a valid submit with no alert still
                // returns its screen.
                if (app.Device.TopDialog != null) app.Device.Press("OK");
                return screen;
            }

            // The messages check the PIN before the confirmation, and length before the match.
            Assert.Contains("\"Please provide PIN.\"", Submit("", ""));
            Assert.Contains("\"Please provide four digit PIN.\"", Submit("12", ""));
            Assert.Contains("\"Please provide Confirm PIN.\"", Submit("1234", ""));
            Assert.Contains("\"Please provide four digit Confirm PIN.\"", Submit("1234", "12"));
            Assert.Contains("\"PIN does not match.\"", Submit("1234", "4321"));

            Submit("2468", "2468");
            Assert.Equal("2468", app.Prefs.GetString("Passcode", ""));
            Assert.Equal("LandingActivity", app.Top);
        }

        [Fact]
        public void FailedSignInRegisterOrVersionCallClosesTheSpinnerAndSaysNetworkError()
        {
            using var app = new AppSession();
            const string error = "\"Network Error. Please try again in a few moments.\"";
            // Clears the failure first, so the OK press and the steps after it reach the service
            // normally.
            void Check(string screen)
            {
                app.Fail(null);
                Assert.DoesNotContain("progress:", screen);
                Assert.DoesNotContain("CRASH", screen);
                Assert.Contains(error, screen);
                app.Device.Press("OK");
                Assert.Equal("HomeActivity", app.Top);
            }
            // The sign-in call is failed with status 0, then 200, one attempt each.
            foreach (int status in new[] { 0, 200 })
            {
                app.Fail("MemberDefault/MemberLoginDetails", status);
                Check(app.SignIn("jdoe", "Passw0rd!"));
            }
            // After the failures, msmith's sign-in leaves no spinner, and OK moves on to
            // verification.
            Assert.DoesNotContain("progress:", app.SignIn("msmith", "Welc0me#2026"));
            app.Device.Press("OK");
            Assert.Equal("RegMemberVerificationActivity", app.Top);
            app.Device.Tap("tvCancel");

            foreach (int status in new[] { 500, 0, 200 })
            {
                // Each attempt reopens registration, because `Check` leaves the user on
                // HomeActivity.
                app.Device.Tap("btnRegisterPageLayout");
                app.Device.Type("editGrpNumber", "SIM100");
                app.Device.Type("editMemberId", "M100577-01");
                app.Fail("MemberDefault/PostEligibility", status);
                Check(app.Device.Tap("btnRegister"));
            }
            foreach (int status in new[] { 500, 0 })
            {
                app.Fail("MemberDefault/GetApplicationVersion", status);
                // The version request runs at launch, so going home and opening the app again
                // triggers it under each failure.
                app.Device.Home();
                Check(app.Device.Open());
            }
        }
    }
}
