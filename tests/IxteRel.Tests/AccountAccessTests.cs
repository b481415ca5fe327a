using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace IxteRel.Tests
{
    /// <summary>Account access: forgot username or password, temporary password, PIN unlock, forgot PIN, terms, exit.</summary>
    public class AccountAccessTests
    {
        /// <summary>
        /// Opens the forgot form from the given link (txtUsernam for the username,
        /// txtForgotPassword for the password), fills member ID and group, and submits. It returns
        /// the screen after submit with any alert still open, so callers press OK before their next
        /// step.
        /// </summary>
        static string Forgot(AppSession app, string link, string memberId, string group)
        {
            app.Device.Tap(link);
            app.Device.Type("etMemberId", memberId);
            app.Device.Type("etGrpNumber", group);
            return app.Device.Tap("btnForgotSubmit");
        }

        /// <summary>
        /// Body of the newest message the service mailed. Enumerable.Last throws on an empty
        /// outbox, so call this only after a request that sends mail.
        /// </summary>
        static string LastMail(AppSession app) => app.Store.Outbox.Last()["Body"].ToString();

        // Signs in with a PIN set, logs out, asks for a temporary password and signs in with it.
        static string ToTempPasswordScreen(AppSession app)
        {
            // Sets the session's PIN first. Drawer item at index 3 then leaves the landing screen
            // for the sign-in screen, which holds the forgot links.
            app.SignInToLanding("jdoe", "Passw0rd!");
            app.Device.Menu("home");
            app.Device.Item("leftDrawer", 3);
            Forgot(app, "txtForgotPassword", "M100234-01", "SIM100");
            // OK closes the confirmation alert and Back leaves the forgot screen, so SignIn can
            // type into the sign-in fields again.
            app.Device.Press("OK");
            app.Device.Back();
            // Takes the first run of non-space characters after the fixed phrase in the mail. With
            // no match, Groups[1].Value is an empty string, and the sign-in below would then use
            // an empty password.
            string temp = Regex.Match(LastMail(app), @"temporary password is: (\S+)").Groups[1].Value;
            // Because the member is now flagged ForgotPassword, this sign-in leads to
            // MemberTempPasswordActivity rather than the PIN and landing screens, as the callers
            // assert.
            app.SignIn("jdoe", temp);
            return temp;
        }

        /// <summary>
        /// The screen text is captured before OK is pressed, so it still holds the alert the
        /// callers assert on. Closing any dialog afterwards lets the next Submit start from a clear
        /// screen.
        /// </summary>
        static string Submit(AppSession app, string temp, string pw, string confirm)
        {
            app.Device.Type("edtTempPassword", temp);
            app.Device.Type("edtNewPassword", pw);
            app.Device.Type("edtConfirmpwd", confirm);
            string screen = app.Device.Tap("btnSubmit");
            if (app.Device.TopDialog != null) app.Device.Press("OK");
            return screen;
        }

        [Fact]
        public void ForgotUsernameMailsTheKnownMembersUsername()
        {
            using var app = new AppSession();
            // The member ID is checked before the group, so an all-empty form names only the
            // member ID. Each alert must be closed with OK before the next try.
            Assert.Contains("\"Member Id required.\"", Forgot(app, "txtUsernam", "", ""));
            app.Device.Press("OK");
            Assert.Contains("\"Group ID required.\"", Forgot(app, "txtUsernam", "M100234-01", ""));
            app.Device.Press("OK");
            // A real member ID with the wrong group (SIM200, not SIM100) gives the mismatch alert.
            // None of the three refused tries mails anything, which the Assert.Empty below checks.
            Assert.Contains("\"The information you entered does not match our records. Please refer to your health insurance ID card.\"",
                Forgot(app, "txtUsernam", "M100234-01", "SIM200"));
            app.Device.Press("OK");
            Assert.Empty(app.Store.Outbox);

            Assert.Contains("\"Your username has been sent to the email address associated with your account.\"",
                Forgot(app, "txtUsernam", "M100234-01", "SIM100"));
            app.Device.Press("OK");
            Assert.Contains("Your SIMPLICITY username is: jdoe", LastMail(app));
            Assert.Equal("jdoe@mail.example", app.Store.Outbox.Last()["To"].ToString());

            // Both Cancel and Back on the forgot screen return to HomeActivity.
            app.Device.Tap("tvCancel");
            Assert.Equal("HomeActivity", app.Top);
            app.Device.Tap("txtUsernam");
            app.Device.Back();
            Assert.Equal("HomeActivity", app.Top);
        }

        [Fact]
        public void ForgotPasswordSetsAMailedTemporaryPasswordThatTheNextSignInFlags()
        {
            using var app = new AppSession();
            Assert.Contains("\"A temporary password has been sent to the email address associated with your account. This temporary password will remain active for 24 hours.\"",
                Forgot(app, "txtForgotPassword", "M100234-01", "SIM100"));
            app.Device.Press("OK");
            app.Device.Back();
            string temp = Regex.Match(LastMail(app), @"temporary password is: (\S+)").Groups[1].Value;
            var member = app.Store.FindByUsername("jdoe");
            // The service stores the temporary password as the member's password and sets
            // ForgotPassword to "True", which is why the old password fails just below.
            Assert.Equal(temp, member["Password"].ToString());
            Assert.Equal("True", member["ForgotPassword"].ToString());

            Assert.Contains("does not match our records", app.SignIn("jdoe", "Passw0rd!"));
            app.Device.Press("OK");
            // SignInToLanding still types the PIN steps, but the app ends on the
            // temporary-password screen. The MemberDetails preference keeps the ForgotPassword
            // flag that sends it there.
            app.SignInToLanding("jdoe", temp);
            Assert.Equal("MemberTempPasswordActivity", app.Top);
            Assert.Contains("\"ForgotPassword\":\"True\"", app.Prefs.GetString("MemberDetails", ""));
        }

        [Fact]
        public void TemporaryPasswordIsReplacedSoOnlyTheNewOneSignsIn()
        {
            using var app = new AppSession();
            string temp = ToTempPasswordScreen(app);
            Assert.Equal("MemberTempPasswordActivity", app.Top);
            // The screen comes prefilled with the temporary password used to sign in.
            Assert.Contains($"edtTempPassword: EditText \"{temp}\"", app.Device.Screen());

            // A wrong temporary password is refused before any change. Submit has already pressed
            // OK on the alert.
            Assert.Contains("\"Provided temporary password not correct.\"", Submit(app, "Wr0ng!Temp", "N3w!Secret", "N3w!Secret"));
            Submit(app, temp, "N3w!Secret", "N3w!Secret");
            Assert.Equal("LandingActivity", app.Top);
            var member = app.Store.FindByUsername("jdoe");
            Assert.Equal("N3w!Secret", member["Password"].ToString());
            Assert.Equal("False", member["ForgotPassword"].ToString());
            Assert.Contains("\"Password\":\"N3w!Secret\"", app.Prefs.GetString("MemberDetails", ""));
            // After the change, MemberDetails holds the new password while the separate Password
            // preference is empty.
            Assert.Empty(app.Prefs.GetString("Password", ""));

            // Signing out through drawer item 3 and back in shows that the temporary password is
            // no longer accepted.
            app.Device.Menu("home");
            app.Device.Item("leftDrawer", 3);
            Assert.Contains("does not match our records", app.SignIn("jdoe", temp));
            app.Device.Press("OK");
            app.SignIn("jdoe", "N3w!Secret");
            Assert.Equal("LandingActivity", app.Top);
        }

        // After a failing call: the spinner is gone, nothing crashed, and the screen stays with the network error.
        static void AssertNetworkError(AppSession app, string screen, string top)
        {
            // Clears the armed failure first so that later calls in the test reach the service.
            // The checks then run on the screen captured during the failing call.
            app.Fail(null);
            AppSession.AssertNetworkError(screen);
            app.Device.Press("OK");
            Assert.Equal(top, app.Top);
        }

        [Fact]
        public void FailedForgotRequestClosesTheSpinnerAndSaysNetworkError()
        {
            using var app = new AppSession();
            // With 500 the service answers with that error code; with 0 AppSession aborts the
            // connection. Both must end in the same alert.
            foreach (int status in new[] { 500, 0 })
            {
                app.Fail("MemberDefault/ForgotUserDetails", status);
                // The screen stays on ForgotCredentialActivity. Back returns to the sign-in screen
                // so the next pass can open the forgot link again.
                AssertNetworkError(app, Forgot(app, "txtForgotPassword", "M100234-01", "SIM100"), "ForgotCredentialActivity");
                app.Device.Back();
            }
            Assert.Empty(app.Store.Outbox);
        }

        [Fact]
        public void FailedTemporaryPasswordChangeClosesTheSpinnerAndSaysNetworkError()
        {
            using var app = new AppSession();
            string temp = ToTempPasswordScreen(app);
            // With 200, the AppSession middleware sets the status without calling the rest of the
            // pipeline. The app therefore gets a success code with an empty body and must still
            // show the network error.
            foreach (int status in new[] { 500, 0, 200 })
            {
                // Only the new and confirm fields are typed. The temporary field keeps the value
                // it was prefilled with.
                app.Device.Type("edtNewPassword", "N3w!Secret");
                app.Device.Type("edtConfirmpwd", "N3w!Secret");
                app.Fail("MemberAccountSettings/ChangePasswordAction", status);
                AssertNetworkError(app, app.Device.Tap("btnSubmit"), "MemberTempPasswordActivity");
            }
            Assert.Equal(temp, app.Store.FindByUsername("jdoe")["Password"].ToString());
        }

        [Fact]
        public void TemporaryPasswordScreenChecksEachFieldAndAsksBeforeExit()
        {
            using var app = new AppSession();
            string temp = ToTempPasswordScreen(app);
            const string rule = "\"Password must be at least 8 characters and contain an uppercase, lowercase and special character.\"";
            // Each call changes one field from a valid set, so each alert shows which check fires.
            // The order is: blank temporary password, the rule on the new password (weakpass lacks
            // an uppercase and a special character), blank confirm, the rule on the confirm field
            // (short is under 8 characters), then mismatch.
            Assert.Contains("\"Temporary Password* can not be blank.\"", Submit(app, "", "N3w!Secret", "N3w!Secret"));
            Assert.Contains(rule, Submit(app, temp, "weakpass", "weakpass"));
            Assert.Contains("\"Confirm Password* can not be blank.\"", Submit(app, temp, "N3w!Secret", ""));
            Assert.Contains(rule, Submit(app, temp, "N3w!Secret", "short"));
            Assert.Contains("\"The password entered does not match.\"", Submit(app, temp, "N3w!Secret", "N3w!Secrex"));
            Assert.Equal(temp, app.Store.FindByUsername("jdoe")["Password"].ToString());

            // Back asks before leaving. No keeps the screen; Yes closes the app altogether.
            Assert.Contains("\"Do you want to exit?\"", app.Device.Back());
            app.Device.Press("No");
            Assert.Equal("MemberTempPasswordActivity", app.Top);
            app.Device.Back();
            Assert.Contains("[no activity] (app closed)", app.Device.Press("Yes"));
        }

        [Fact]
        public void PinUnlocksTheAppAfterItWasInTheBackground()
        {
            using var app = new AppSession();
            // PIN 1357 replaces SignInToLanding's default of 2468.
            app.SignInToLanding("agarcia", "Sunfl0wer$", "1357");
            // Home followed by Open brings the app back from the background, and it asks for the
            // PIN before anything else.
            app.Device.Home();
            Assert.Contains("[PasscodeSignInActivity]", app.Device.Open());
            app.Device.Type("etPasscodeSign", "1111");
            Assert.Contains("\"Wrong PIN !\"", app.Device.Tap("btnSignPasscode"));
            app.Device.Press("OK");
            app.Device.Type("etPasscodeSign", "1357");
            app.Device.Tap("btnSignPasscode");
            Assert.Equal("LandingActivity", app.Top);
        }

        [Fact]
        public void PinIsAskedOnReturnToAScreenWhoseStopReachesTheBaseOnStop()
        {
            // Same unlock as above but left from PayNowActivity. After the PIN the app returns to
            // that screen, not to the landing screen.
            using var app = new AppSession();
            app.SignInToLanding("agarcia", "Sunfl0wer$", "1357");
            app.Device.Tap("btnPay");
            Assert.Equal("PayNowActivity", app.Top);
            app.Device.Home();
            Assert.Contains("[PasscodeSignInActivity]", app.Device.Open());
            app.Device.Type("etPasscodeSign", "1357");
            app.Device.Tap("btnSignPasscode");
            Assert.Equal("PayNowActivity", app.Top);
        }

        [Fact]
        public void ForgotPinResetsItToZerosForTheMembersId()
        {
            using var app = new AppSession();
            app.SignInToLanding("agarcia", "Sunfl0wer$", "1357");
            app.Device.Home();
            app.Device.Open();
            app.Device.Tap("tvForgotPasscode");
            app.Device.Type("etMemberId", "M100234-01");
            // M100234-01 is the member ID used for jdoe in the forgot tests, not for the signed-in
            // member. It is refused, and the stored PIN stays 1357.
            Assert.Contains("\"Please input a valid MemberID\"", app.Device.Tap("btnVerifyButton"));
            app.Device.Press("OK");
            Assert.Equal("1357", app.Prefs.GetString("Passcode", ""));

            // This ID is accepted. The PIN in preferences becomes 0000 and the app lands on the
            // home screen.
            app.Device.Type("etMemberId", "m200871-02");
            Assert.Contains("\"Your PIN has been reset to 0000, Please change once it is used.\"", app.Device.Tap("btnVerifyButton"));
            app.Device.Press("OK");
            Assert.Equal("LandingActivity", app.Top);
            Assert.Equal("0000", app.Prefs.GetString("Passcode", ""));

            app.Device.Home();
            app.Device.Open();
            app.Device.Type("etPasscodeSign", "0000");
            app.Device.Tap("btnSignPasscode");
            Assert.Equal("LandingActivity", app.Top);
        }

        [Fact]
        public void TermsAreAcceptedAfterReadingAndTickingAndTheServiceKeepsIt()
        {
            using var app = new AppSession();
            // Unsets the seeded agreement under the store lock, so that sign-in stops at the terms
            // screen.
            lock (app.Store.Sync) app.Store.FindByUsername("jdoe")["CPTermsAgreed"] = "False";
            app.SignInToLanding("jdoe", "Passw0rd!");
            Assert.Equal("TermsConditionActivity", app.Top);

            app.Device.Check("chk_communnication");
            app.Device.Check("chk_TiLa");
            // Ticking both boxes is not enough: Submit stays disabled until the terms are scrolled
            // to the end. The appended newline makes the match fail if "(disabled)" follows the
            // label.
            Assert.Contains("btn_Submit is disabled", app.Device.Tap("btn_Submit"));
            Assert.Contains("btn_Submit: Button \"Submit\"\n", app.Device.Scroll("SCROLLER_ID") + "\n");

            // Each link opens its PDF in the document viewer, and ivAPBack returns to the terms.
            Assert.Contains("AccountOpeningDisclosuresandtermsandconditions12-13-2016.pdf", app.Device.Tap("tvTiLaTerms"));
            Assert.Equal("DocumentViewerActivity", app.Top);
            app.Device.Tap("ivAPBack");
            Assert.Contains("Simplicity_eCommunicationsDisclosure_12-13-2016.pdf", app.Device.Tap("tvCommUnication"));
            app.Device.Tap("ivAPBack");
            Assert.Equal("TermsConditionActivity", app.Top);

            // Submit stores the agreement on the service and sets the TermsConditionsAccepted
            // preference.
            app.Device.Tap("btn_Submit");
            Assert.Equal("LandingActivity", app.Top);
            Assert.Equal("True", app.Store.FindByUsername("jdoe")["CPTermsAgreed"].ToString());
            Assert.True(app.Prefs.GetBoolean("TermsConditionsAccepted", false));

            // A later sign-in skips the terms, and MemberDetails carries the service's "True".
            app.Device.Menu("home");
            app.Device.Item("leftDrawer", 3);
            app.SignIn("jdoe", "Passw0rd!");
            Assert.Equal("LandingActivity", app.Top);
            Assert.Contains("\"CPTermsAgreed\":\"True\"", app.Prefs.GetString("MemberDetails", ""));
        }

        // Signs in a member who has not accepted the terms, reads them to the end and ticks both boxes.
        static void ToReadAndTickedTerms(AppSession app)
        {
            lock (app.Store.Sync) app.Store.FindByUsername("jdoe")["CPTermsAgreed"] = "False";
            app.SignInToLanding("jdoe", "Passw0rd!");
            // Scrolling to the end is what lets Submit become enabled once both boxes are ticked.
            app.Device.Scroll("SCROLLER_ID");
            app.Device.Check("chk_communnication");
            app.Device.Check("chk_TiLa");
        }

        [Fact]
        public void UntickingDisablesSubmitAgainAndCloseEndsTheApp()
        {
            using var app = new AppSession();
            ToReadAndTickedTerms(app);
            // A second Check unticks chk_TiLa, so Submit is disabled again.
            app.Device.Check("chk_TiLa");
            Assert.Contains("btn_Submit: Button \"Submit\" (disabled)", app.Device.Screen());

            // Close ends the app without storing any agreement.
            Assert.Contains("[no activity] (app closed)", app.Device.Tap("btn_Close"));
            Assert.Equal("False", app.Store.FindByUsername("jdoe")["CPTermsAgreed"].ToString());
        }

        [Fact]
        public void FailedTermsSubmitClosesTheSpinnerAndLeavesTheTermsUnaccepted()
        {
            using var app = new AppSession();
            ToReadAndTickedTerms(app);
            // Status 0 drops the connection; 200 answers with an empty body.
            foreach (int status in new[] { 0, 200 })
            {
                app.Fail("MemberDefault/SelectOptionEnrollment", status);
                AssertNetworkError(app, app.Device.Tap("btn_Submit"), "TermsConditionActivity");
            }
            Assert.Equal("False", app.Store.FindByUsername("jdoe")["CPTermsAgreed"].ToString());
        }

        [Fact]
        public void BackOnTheHomeScreenAsksBeforeExit()
        {
            using var app = new AppSession();
            app.SignInToLanding("jdoe", "Passw0rd!");
            // The exit dialog has an empty title.
            Assert.Contains("dialog: \"\" \"Do you want to exit?\" [Yes] [No]", app.Device.Back());
            app.Device.Press("No");
            Assert.Equal("LandingActivity", app.Top);
            app.Device.Back();
            Assert.Contains("[no activity] (app closed)", app.Device.Press("Yes"));
        }
    }
}
