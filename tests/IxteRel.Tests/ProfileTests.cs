/*
 * Drives the app from the My Profile screen through an AppSession and checks two things: what the
 * device screens show, and what ends up in the session's member store and cached preferences. Each
 * test signs in with ToProfile and then moves between screens with Device taps, typing, menu items
 * and drawer items. OnService changes the stored member directly, so a later refresh or resume can
 * be seen pulling that change into the MemberDetails preference that Stored reads. SaveFails makes
 * a route fail before the caller makes the real request. Every test owns its session, and the
 * using declaration disposes it.
 */
using Xunit;

namespace IxteRel.Tests
{
    /// <summary>My Profile: refresh, user information, password, contact details, statement delivery, drawer.</summary>
    public class ProfileTests
    {
        /// <summary>
        /// Every test here starts from this result. The default password must match the seeded
        /// account, because the password tests type it as the current one.
        /// </summary>
        static AppSession ToProfile(string user = "jdoe", string pw = "Passw0rd!") => new AppSession().SignInToProfile(user, pw);

        static void OnService(AppSession app, string user, string key, string value)
        {
            // Writes the member record as the service side holds it, taking Store.Sync so the
            // write does not interleave with other access that takes the same lock. The app only
            // sees the change on its next call to the service. FindByUsername gives null for an
            // unknown name, so a mistyped user fails here with a null reference.
            lock (app.Store.Sync) app.Store.FindByUsername(user)[key] = value;
        }

        /// <summary>
        /// Returns the cached member JSON, or an empty string when nothing is cached. The
        /// assertions search it as text such as "\"City\":\"...\"", and it is expected to be empty
        /// after sign-out.
        /// </summary>
        static string Stored(AppSession app) => app.Prefs.GetString("MemberDetails", "");

        /// <summary>The screen with its alert, then OK.</summary>
        static string Answer(AppSession app)
        {
            // The screen must be read before OK is pressed, because pressing OK dismisses the
            // alert and its message would be gone.
            string screen = app.Device.Screen();
            app.Device.Press("OK");
            return screen;
        }

        /// <summary>
        /// Taps the button while the service answers the route with each status (0 drops the connection):
        /// the progress dialog closes, the network error shows, nothing crashes.
        /// </summary>
        static void SaveFails(AppSession app, string route, string button, params int[] statuses)
        {
            foreach (int status in statuses)
            {
                // Only requests to this route fail, and only until Fail(null). Status 0 drops the
                // connection instead of answering.
                app.Fail(route, status);
                string screen = app.Device.Tap(button);
                // The failure is cleared before the assertion, so the caller's next real tap on
                // the same button reaches the service normally.
                app.Fail(null);
                AppSession.AssertNetworkError(screen);
                // Dismisses the network error so the next status in the loop, or the caller's next
                // tap, reaches the button. For statuses 500 and 0 the loop runs twice: first a
                // server error, then a dropped connection.
                app.Device.Press("OK");
            }
        }

        [Fact]
        public void RefreshAndResumeReplaceTheStoredDetailsWithTheServiceAnswer()
        {
            using var app = ToProfile();
            // The service now holds a number that differs from the cached details, so finding it
            // in Stored proves that the refresh fetched it.
            OnService(app, "jdoe", "phoneNumber", "5035550999");
            app.Device.Menu("action_refresh");
            Assert.Contains("\"phoneNumber\":\"5035550999\"", Stored(app));

            OnService(app, "jdoe", "City", "Eugene");
            // Opening User Info and coming back resumes My Profile, and that resume fetches the
            // details again, which is what makes the City change appear.
            app.Device.Tap("txtUserInfo");
            app.Device.Tap("ivProfileBack");
            Assert.Contains("\"City\":\"Eugene\"", Stored(app));

            // With the network off, the refresh menu item returns the network error instead of
            // updating the cache.
            app.Device.Network(false);
            Assert.Contains("\"Network Error. Please try again in a few moments.\"", app.Device.Menu("action_refresh"));
        }

        [Fact]
        public void UserInfoShowsTheAccountAsTheServiceHoldsIt()
        {
            using var app = ToProfile("agarcia", "Sunfl0wer$");
            // The second tap, on an id that differs only in case, returns the screen whose fields
            // are checked.
            app.Device.Tap("txtUserInfo");
            string s = app.Device.Tap("txtuserInfo");
            Assert.Contains("edtUserName: EditText \"agarcia\"", s);
            Assert.Contains("edtFirstName: EditText \"Ana\"", s);
            Assert.Contains("edtLastName: EditText \"Garcia\"", s);
            Assert.Contains("edtMemberId: EditText \"M200871-02\"", s);
            Assert.Contains("edtGrpNumber: EditText \"SIM200\"", s);
            // The password field holds the password used at sign-in.
            Assert.Contains("edtetPassword: EditText \"Sunfl0wer$\"", s);
            // Type reports the user name field as read-only, which shows that it can't be edited
            // on this screen.
            Assert.Contains("edtUserName is read-only", app.Device.Type("edtUserName", "someone"));
        }

        [Fact]
        public void ChangePasswordStoresItAndOnlyTheNewOneSignsIn()
        {
            using var app = ToProfile();
            app.Device.Tap("txtUserInfo");
            app.Device.Tap("txtuserInfo");
            // tvEdit unlocks the password fields. Without it the Type calls would hit read-only
            // fields.
            app.Device.Tap("tvEdit");
            app.Device.Type("edtetPassword", "Passw0rd!");
            app.Device.Type("edtNewPassword", "Harb0r#Light");
            // The confirmation is deliberately mistyped, so the mismatch alert comes before any
            // save is attempted.
            app.Device.Type("edtConfirmpwd", "Harb0r#Lihgt");
            Assert.Contains("\"The password entered does not match.\"", app.Device.Tap("btnSubmitProfile"));
            app.Device.Press("OK");
            app.Device.Type("edtConfirmpwd", "Harb0r#Light");
            // A server error and a dropped connection come first. The later successful save shows
            // that both left the screen usable.
            SaveFails(app, "MemberAccountSettings/ChangePasswordAction", "btnSubmitProfile", 500, 0);
            Assert.Contains("\"Success!\" \"Your password has been updated.\"", app.Device.Tap("btnSubmitProfile"));
            app.Device.Press("OK");
            // After OK the app stays on the account screen rather than going back.
            Assert.Equal("MyInfoActivity", app.Top);
            Assert.Equal("Harb0r#Light", app.Store.FindByUsername("jdoe")["Password"].ToString());

            // Back on My Profile the refresh signs in with the new password.
            OnService(app, "jdoe", "FirstName", "Johnny");
            // The FirstName change made on the service reaches the cache, which shows that the
            // resume refresh still works after the password change.
            app.Device.Tap("ivProfileBack");
            Assert.Contains("\"FirstName\":\"Johnny\"", Stored(app));

            app.Device.Menu("home");
            // Drawer item 3 signs out, as the drawer test confirms. The two sign-ins that follow
            // then show that only the new password is accepted.
            app.Device.Item("left_drawer", 3);
            Assert.Contains("\"The User Name or Password you entered does not match our records.\"", app.SignIn("jdoe", "Passw0rd!"));
            app.Device.Press("OK");
            app.SignIn("jdoe", "Harb0r#Light");
            Assert.Equal("LandingActivity", app.Top);
        }

        [Fact]
        public void ChangePasswordChecksComeInOrderWithTheirMessages()
        {
            using var app = ToProfile();
            app.Device.Tap("txtUserInfo");
            app.Device.Tap("txtuserInfo");
            app.Device.Tap("tvEdit");
            // Every call retypes all three fields, so no value carries over from the previous
            // attempt. Answer returns the alert and dismisses it.
            string Submit(string current, string next, string confirm)
            {
                app.Device.Type("edtetPassword", current);
                app.Device.Type("edtNewPassword", next);
                app.Device.Type("edtConfirmpwd", confirm);
                app.Device.Tap("btnSubmitProfile");
                return Answer(app);
            }

            Assert.Contains("\"Warning!\" \"Please enter your Current Password\"", Submit("", "Harb0r#Light", "Harb0r#Light"));
            // The current password differs by its last character. The new pair is valid, so this
            // warning can only come from the current-password check.
            Assert.Contains("\"Warning!\" \"Invalid Password. \"", Submit("Passw0rd?", "Harb0r#Light", "Harb0r#Light"));
            // Repeating the current password as the new one is rejected as a separate error,
            // before the strength rule is applied.
            Assert.Contains("\"Error!\" \"New password is same as current password\"", Submit("Passw0rd!", "Passw0rd!", "Passw0rd!"));
            Assert.Contains("\"Warning!\" \"Password must be at least 8 characters and contain an uppercase, lowercase and special character.\"",
                Submit("Passw0rd!", "harbor1light", "harbor1light"));
            // None of the rejected submissions changed the stored password.
            Assert.Equal("Passw0rd!", app.Store.FindByUsername("jdoe")["Password"].ToString());
        }

        [Fact]
        public void ContactDetailsAreStoredAndShowAgainAfterTheNextSignIn()
        {
            using var app = ToProfile();
            app.Device.Tap("txtUserInfo");
            app.Device.Tap("txtContact");
            // The address fields are read-only until tvEdit is tapped.
            Assert.Contains("etStreetAddress1 is read-only", app.Device.Type("etStreetAddress1", "x"));
            app.Device.Tap("tvEdit");
            app.Device.Type("etStreetAddress1", "77 Elm Street");
            // An empty second address line is accepted. So is an empty mobile number below, which
            // is stored as an empty string.
            app.Device.Type("etStreetAddress2", "");
            app.Device.Type("etCity", "Seattle");
            // Tapping the state opens the list, in which entry 47 reads "WA - Washington". The
            // item is chosen by that index, and the two-letter code is what gets stored.
            Assert.Contains("47: TextView \"WA - Washington\"", app.Device.Tap("etState"));
            app.Device.Item("lvStates", 47);
            app.Device.Type("etPostalCode", "98101");
            app.Device.Type("etPhone", "206-555-0111");
            app.Device.Type("etMobile", "");
            app.Device.Type("etNewEmail", "john.doe@new.example");
            app.Device.Type("etConfirmEmail", "john.doe@new.example");
            // Both failing attempts come before the successful save, so the stored record below
            // reflects only the final save.
            SaveFails(app, "MemberAccountSettings/ProfileDetails", "btnSaveContactInfo", 500, 0);
            Assert.Contains("\"Your contact information has been updated.\"", app.Device.Tap("btnSaveContactInfo"));
            app.Device.Press("OK");

            var m = app.Store.FindByUsername("jdoe");
            // Tuples compare every stored field in one assertion, and a failure shows all the
            // values together.
            Assert.Equal(("77 Elm Street", "Seattle", "WA", "98101"), (m["Addressline1"].ToString(), m["City"].ToString(), m["State"].ToString(), m["Zip"].ToString()));
            Assert.Equal(("206-555-0111", "", "john.doe@new.example"), (m["phoneNumber"].ToString(), m["mobileNumber"].ToString(), m["emailaddress"].ToString()));

            app.Device.Tap("ivProfileBack");
            app.Device.Menu("home");
            app.Device.Item("left_drawer", 3);
            // Signing out and back in throws away the cached details, so the values shown
            // afterwards must come from the service record.
            app.SignIn("jdoe", "Passw0rd!");
            app.Device.Menu("home");
            app.Device.Item("leftDrawer", 1);
            app.Device.Tap("txtUserInfo");
            string s = app.Device.Tap("txtContact");
            // The saved new email shows in etEmail, not in the new-email field, and the state
            // shows as its code.
            Assert.Contains("etEmail: EditText \"john.doe@new.example\"", s);
            Assert.Contains("etStreetAddress1: EditText \"77 Elm Street\"", s);
            Assert.Contains("etState: TextView \"WA\"", s);
            Assert.Contains("etPhone: EditText \"206-555-0111\"", s);
        }

        [Fact]
        public void ContactDetailsChecksStopAtTheFirstFaultWithItsMessage()
        {
            using var app = ToProfile();
            app.Device.Tap("txtUserInfo");
            app.Device.Tap("txtContact");
            // Before edit mode, tapping the state does not open the picker.
            Assert.DoesNotContain("Select State", app.Device.Tap("etState"));
            app.Device.Tap("tvEdit");
            string Save(params (string Id, string Text)[] fields)
            {
                foreach (var (id, text) in fields) app.Device.Type(id, text);
                app.Device.Tap("btnSaveContactInfo");
                return Answer(app);
            }

            Assert.Contains("\"Error\" \"Address line 1 field cannot be blank\"", Save(("etStreetAddress1", " ")));
            Assert.Contains("\"Error\" \"City field cannot be blank\"", Save(("etStreetAddress1", "12 Harbor Road"), ("etCity", "")));
            Assert.Contains("\"Error\" \"ZIP field cannot be blank\"", Save(("etCity", "Portland"), ("etPostalCode", "")));
            // A four-digit ZIP is not blank but is still invalid.
            Assert.Contains("\"Error\" \"Invalid Zip.\"", Save(("etPostalCode", "9720")));
            Assert.Contains("\"Error\" \"Phone number field cannot be blank\"", Save(("etPostalCode", "97201"), ("etPhone", "")));
            // The phone and mobile checks come after the address checks and show "Warning!" rather
            // than "Error".
            Assert.Contains("\"Warning!\" \"Invalid Phone Number!\"", Save(("etPhone", "12345")));
            Assert.Contains("\"Warning!\" \"Invalid Mobile Number!\"", Save(("etPhone", "5035550142"), ("etMobile", "99")));
            Assert.Contains("\"Warning!\" \"Please enter valid email address.\"", Save(("etMobile", "5035550143"), ("etNewEmail", "john.doe@")));
            // The confirmation differs from the new email by two swapped letters.
            Assert.Contains("\"Warning!\" \"The email address entered does not match. \"", Save(("etNewEmail", "john.doe@new.example"), ("etConfirmEmail", "john.doe@new.exampel")));
            // The stored email is still the seeded value, so no rejected save reached the service.
            Assert.Equal("jdoe@mail.example", app.Store.FindByUsername("jdoe")["emailaddress"].ToString());
        }

        [Fact]
        public void PaperlessShowsTheStoredChoiceOpensTheTermsAndAsksBeforeOnlineOnly()
        {
            using var app = ToProfile();
            app.Device.Tap("txtStatementPreference");
            string s = app.Device.Tap("txtPaperLessSettings");
            // The stored mode is online and mail, so only the second box is checked and the terms
            // link is hidden.
            Assert.Contains("onlinecheck: CheckBox \"\" [ ]", s);
            Assert.Contains("onlineMailcheck: CheckBox \"\" [x]", s);
            Assert.DoesNotContain("txtTermsConditions", s);

            // Saving before any change is made still sends the update, and its failure shows the
            // network error.
            SaveFails(app, "MemberAccountSettings/NotifcationUpdate", "save", 500);
            // Checking online-only is what reveals the terms link.
            Assert.Contains("txtTermsConditions: TextView", app.Device.Check("onlinecheck"));
            SaveFails(app, "MemberAccountSettings/PaperlessTerms", "txtTermsConditions", 500);
            // The viewer's screen contains the URL-encoded path of the paperless terms PDF.
            Assert.Contains("%2Fdocs%2Fterms%2FPaperlessTermsAndConditions.pdf", app.Device.Tap("txtTermsConditions"));
            Assert.Equal("DocumentViewerActivity", app.Top);
            app.Device.Tap("ivAPBack");

            // Saving online-only first asks for acceptance of the terms. Answering No leaves the
            // stored mode unchanged, as the next assertion shows.
            Assert.Contains("\"I have read and accept the Paperless Terms & Conditions.\" [Yes] [No]", app.Device.Tap("save"));
            app.Device.Press("No");
            Assert.Equal("Online and Mail", app.Store.FindByUsername("jdoe")["ReceiveMode"].ToString());
            app.Device.Tap("save");
            // Only the Yes answer sends the update and leads to the confirmation alert.
            Assert.Contains("\"Alert!\" \"Your preferences have been updated.\"", app.Device.Press("Yes"));
            app.Device.Press("OK");
            Assert.Equal("Online Only", app.Store.FindByUsername("jdoe")["ReceiveMode"].ToString());

            app.Device.Tap("backButton");
            // Reopening the screen reads the stored mode again, so online-only now shows as
            // checked.
            Assert.Contains("onlinecheck: CheckBox \"\" [x]", app.Device.Tap("txtPaperLessSettings"));
        }

        [Fact]
        public void NewChargeChoiceIsStoredAndShowsAgainOnReturn()
        {
            using var app = ToProfile();
            app.Device.Tap("txtStatementPreference");
            // The first box starts checked, according to the stored choice.
            Assert.Contains("txtYesEmailMeCheckBox: CheckBox \"\" [x]", app.Device.Tap("txtNewCharges"));
            app.Device.Check("txtDoNOtModifyCheckBox");
            SaveFails(app, "MemberAccountSettings/NotifcationUpdate", "txtSave", 500, 0);
            Assert.Contains("\"Alert!\" \"Your preferences have been updated.\"", app.Device.Tap("txtSave"));
            app.Device.Press("OK");
            var m = app.Store.FindByUsername("jdoe");
            // The new-charges save stores a notification frequency, and ReceiveMode stays as the
            // paperless screen left it.
            Assert.Equal(("2", "Online and Mail"), (m["NotificationFrequency"].ToString(), m["ReceiveMode"].ToString()));

            app.Device.Tap("backButton");
            string s = app.Device.Tap("txtNewCharges");
            // Checking the second box cleared the first one, and both states come back from the
            // service on return.
            Assert.Contains("txtYesEmailMeCheckBox: CheckBox \"\" [ ]", s);
            Assert.Contains("txtDoNOtModifyCheckBox: CheckBox \"\" [x]", s);
        }

        [Fact]
        public void DrawerAndBackOnMyProfileBehaveAsOnTheHomeScreen()
        {
            using var app = ToProfile();
            app.Device.Menu("home");
            app.Device.Item("left_drawer", 0);
            // Drawer item 0 opens the landing screen.
            Assert.Equal("LandingActivity", app.Top);

            app.Device.Menu("home");
            app.Device.Item("leftDrawer", 1);
            app.Device.Menu("home");
            app.Device.Item("left_drawer", 2);
            // Drawer item 2 opens the passcode change screen, and item 1 below opens My Profile
            // again.
            Assert.Equal("PasscodeChangeActivity", app.Top);
            app.Device.Menu("home");
            app.Device.Item("left_drawer", 1);
            Assert.Equal("MyProfileActivity", app.Top);

            // Back on My Profile asks before exiting, and No keeps the profile open.
            Assert.Contains("\"Do you want to exit?\" [Yes] [No]", app.Device.Back());
            app.Device.Press("No");
            Assert.Equal("MyProfileActivity", app.Top);

            app.Device.Menu("home");
            app.Device.Item("left_drawer", 3);
            Assert.Equal("HomeActivity", app.Top);
            // Drawer item 3 signs out. It returns to the home screen, sets IsLogout to "True" and
            // clears the cached member details.
            Assert.Equal(("True", ""), (app.Prefs.GetString("IsLogout", ""), Stored(app)));
        }
    }
}
