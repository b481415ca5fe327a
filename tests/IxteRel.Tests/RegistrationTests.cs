/*
 * Walks a new member through the Register tab: eligibility, address confirmation, credentials and
 * the activation screen with its mailed passcode. Each step checks the alerts it shows and the
 * member record and outgoing mail that the session's store holds afterwards. The helpers build on
 * each other. Eligibility fills the first screen, ToCredentials goes on past the address, Fill
 * types every credential field with valid defaults that a test overrides one at a time, and
 * Register reaches activation after the terms have been viewed. Passcode pulls the six-digit code
 * out of a mail body, so activation uses exactly what was mailed. Each test builds and disposes
 * its own session.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace IxteRel.Tests
{
    /// <summary>Registration from the Register tab: eligibility, address, credentials, activation by mailed passcode.</summary>
    public class RegistrationTests
    {
        // Emily Turner (SIM100 / M100577-01, born 07/04/1992) is eligible and not registered yet.
        static string Eligibility(AppSession app, string group, string memberId, string dob)
        {
            // Starts from the Register tab every time. The returned screen is either an alert or
            // the next screen with its prefilled fields.
            app.Device.Tap("btnRegisterPageLayout");
            app.Device.Type("editGrpNumber", group);
            app.Device.Type("editMemberId", memberId);
            app.Device.Tap("editDOB_DatePicker");
            // The date goes through the picker rather than being typed. A future date is refused
            // there, as the eligibility test shows.
            app.Device.Date(dob);
            return app.Device.Tap("btnRegister");
        }

        static void ToCredentials(AppSession app)
        {
            // Uses the eligible seeded member. The prefilled address passes the address checks, so
            // this ends on the credentials screen.
            Eligibility(app, "SIM100", "M100577-01", "07/04/1992");
            app.Device.Tap("regcontinue");
        }

        static void Fill(AppSession app, string user, string phone = "555-555-0142", string email = "eturner@mail.example",
            string confirmEmail = "eturner@mail.example", string password = "Tulip#2026", string confirmPassword = "Tulip#2026", string mobile = "")
        {
            // Every field is typed on each call, including the empty mobile default, so one call
            // overwrites all earlier values. Overriding a single argument leaves exactly one field
            // invalid.
            app.Device.Type("usernameTextView", user);
            app.Device.Type("phoneTextView", phone);
            app.Device.Type("mobileTextView", mobile);
            app.Device.Type("emailTextView", email);
            app.Device.Type("etConfirmEmailTextView", confirmEmail);
            app.Device.Type("passwordTextView", password);
            app.Device.Type("confirmPasswordTextView", confirmPassword);
        }

        // Registers Emily as "eturner" and stops on the activation screen.
        static void Register(AppSession app)
        {
            // The terms are opened and closed first, because proceeding without viewing them is
            // refused.
            ToCredentials(app);
            app.Device.Tap("tNCErrorTextView");
            app.Device.Tap("backBtn");
            Fill(app, "eturner");
            app.Device.Tap("regProceed");
        }

        /// <summary>
        /// Takes the first six digits that follow "passcode is: ". For example, a body ending
        /// "passcode is: 123456" gives "123456". With no match, Groups[1].Value is an empty string.
        /// </summary>
        static string Passcode(string mail) => Regex.Match(mail, @"passcode is: (\d{6})").Groups[1].Value;

        static string Alert(AppSession app, Func<string> action)
        {
            string screen = action();
            // OK is pressed only when a dialog is up, so the helper also works when the action
            // moved on to a new screen. The screen is captured before the press, with the alert
            // still on it.
            if (app.Device.TopDialog != null) app.Device.Press("OK");
            return screen;
        }

        [Fact]
        public void VerifyEligibilityChecksTheIdsAndFindsTheMemberByGroupIdAndBirthDate()
        {
            using var app = new AppSession();
            app.Device.Tap("btnRegisterPageLayout");
            // The checks run in screen order: group first, then member id. With no birth date
            // chosen, the lookup reports that nothing matches.
            Assert.Contains("\"Alert!\" \"Group ID required.\"", Alert(app, () => app.Device.Tap("btnRegister")));
            app.Device.Type("editGrpNumber", "SIM100");
            Assert.Contains("\"Alert!\" \"Member Id required.\"", Alert(app, () => app.Device.Tap("btnRegister")));
            app.Device.Type("editMemberId", "M100577-01");
            Assert.Contains("does not match our records.", Alert(app, () => app.Device.Tap("btnRegister")));

            app.Device.Tap("editDOB_DatePicker");
            // The future date is refused and the field keeps today's date. The date is formatted
            // with the invariant culture, so the expected text does not depend on the machine's
            // locale.
            Assert.Contains("editDOB_DatePicker: TextView \"" + DateTime.Today.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "\"", app.Device.Date("07/04/2099"));

            // Right ids with a birth date one day off fail the match.
            Assert.Contains("\"Failed!\" \"The information you entered does not match our records. Please refer to your health insurance ID card.\"",
                Alert(app, () => Eligibility(app, "SIM100", "M100577-01", "07/05/1992")));
            // A member who already has an account is stopped here with a different alert.
            Assert.Contains("\"Alert!\" \"You already have a registered account.\"", Alert(app, () => Eligibility(app, "SIM100", "M100234-01", "04/12/1980")));

            // A match opens the address screen, prefilled from the service with the name, street
            // and state code.
            string profile = Eligibility(app, "SIM100", "M100577-01", "07/04/1992");
            Assert.Equal("RegProfileInformationActivity", app.Top);
            Assert.Contains("firstName: EditText \"Emily\"", profile);
            Assert.Contains("lastName: EditText \"Turner\"", profile);
            Assert.Contains("addressTextView: EditText \"45 Birch Lane\"", profile);
            Assert.Contains("etStateSpinner: TextView \"OR\"", profile);
        }

        [Fact]
        public void ConfirmAddressChecksTheFieldsPicksTheStateAndContinues()
        {
            using var app = new AppSession();
            Eligibility(app, "SIM100", "M100577-01", "07/04/1992");
            app.Device.Type("addressTextView", "");
            // The address checks stop at the first blank field. Each step below fills the previous
            // field and blanks the next one.
            Assert.Contains("\"Warning!\" \"Address 1 can not be blank.\"", Alert(app, () => app.Device.Tap("regcontinue")));
            app.Device.Type("addressTextView", "12 Oak St");
            app.Device.Type("cityTextView", "");
            Assert.Contains("\"Warning!\" \"City can not be blank.\"", Alert(app, () => app.Device.Tap("regcontinue")));
            app.Device.Type("cityTextView", "Sacramento");
            app.Device.Type("zipTextView", "");
            Assert.Contains("\"Warning!\" \"Zip can not be blank.\"", Alert(app, () => app.Device.Tap("regcontinue")));
            app.Device.Type("zipTextView", "9581");
            // A four-digit ZIP passes the blank check but fails the format check.
            Assert.Contains("\"Error\" \"Invalid Zip.\"", Alert(app, () => app.Device.Tap("regcontinue")));

            Assert.Contains("\"CA - California\"", app.Device.Tap("etStateSpinner"));
            // List entry 4 is California, and the field shows its two-letter code.
            Assert.Contains("etStateSpinner: TextView \"CA\"", app.Device.Item("lvStates", 4));
            app.Device.Type("zipTextView", "95814");
            app.Device.Tap("regcontinue");
            Assert.Equal("RegMemberCredentialActivity", app.Top);
        }

        [Fact]
        public void CreateCredentialsNeedsTheTermsStoresTheAccountAndMailsAPasscode()
        {
            using var app = new AppSession();
            ToCredentials(app);
            Fill(app, "eturner");
            // The credentials are valid, so the only fault left is that the terms have not been
            // viewed.
            Assert.Contains("\"Please view and agree to the E-Sign Terms and Conditions before registering your account.\"", Alert(app, () => app.Device.Tap("regProceed")));

            string viewer = app.Device.Tap("tNCErrorTextView");
            Assert.Equal("RegDocumentViewer", app.Top);
            // The port in the pattern is left open because the local server's port varies between
            // runs.
            Assert.Matches(@"web: https://docs\.google\.com/gview\?embedded=true&url=http%3A%2F%2F127\.0\.0\.1%3A\d+%2Fdocs%2Fterms%2FRegistration\.pdf", viewer);
            app.Device.Tap("backBtn");

            app.Device.Type("usernameTextView", "jdoe");
            // A user name that already exists fails with a system error, and no mail is sent.
            Assert.Contains("\"Failed!\" \"System Error, please contact our customer care team.\"", Alert(app, () => app.Device.Tap("regProceed")));
            Assert.Empty(app.Store.Outbox);

            app.Device.Type("usernameTextView", "eturner");
            app.Device.Tap("regProceed");
            Assert.Equal("RegMemberVerificationActivity", app.Top);
            var m = app.Store.FindByUsername("eturner");
            Assert.Equal("Tulip#2026", m["Password"].ToString());
            Assert.Equal("eturner@mail.example", m["emailaddress"].ToString());
            Assert.Equal("555-555-0142", m["phoneNumber"].ToString());
            // The new account is stored inactive until its passcode is verified.
            Assert.Equal("False", m["IsActive"].ToString());
            // Exactly one mail goes to the typed address, and the passcode in it equals the one on
            // the record.
            var mail = Assert.Single(app.Store.Outbox);
            Assert.Equal("eturner@mail.example", mail["To"].ToString());
            Assert.Equal(m["Passcode"].ToString(), Passcode(mail["Body"].ToString()));
        }

        [Fact]
        public void CredentialChecksShowTheirMessagesInScreenOrder()
        {
            using var app = new AppSession();
            ToCredentials(app);
            app.Device.Tap("tNCErrorTextView");
            app.Device.Tap("backBtn");
            // Each submission reads and dismisses its alert, so the next Fill starts on the
            // credentials screen.
            string Submit() => Alert(app, () => app.Device.Tap("regProceed"));
            const string rule = "Password must be at least 8 characters and contain an uppercase, lowercase and special character.";

            // A user name of a single space counts as blank.
            Fill(app, " ");
            Assert.Contains("\"Username* can not be blank.\"", Submit());
            Fill(app, "eturner", phone: "");
            Assert.Contains("\"Phone Number* can not be blank.\"", Submit());
            Fill(app, "eturner", email: "");
            Assert.Contains("\"Email* can not be blank.\"", Submit());
            Fill(app, "eturner", email: "eturner@mail");
            Assert.Contains("\"Please enter valid email address.\"", Submit());
            Fill(app, "eturner", confirmEmail: "");
            Assert.Contains("\"Confirm Email* can not be blank.\"", Submit());
            Fill(app, "eturner", confirmEmail: "eturner@mail");
            Assert.Contains("\"Please enter valid email address.\"", Submit());
            Fill(app, "eturner", confirmEmail: "emily@mail.example");
            Assert.Contains("\"The email address entered does not match.\"", Submit());
            Fill(app, "eturner", password: "");
            Assert.Contains("\"Password* can not be blank.\"", Submit());
            // The password has no uppercase letter and no special character.
            Fill(app, "eturner", password: "tulip2026");
            Assert.Contains(rule, Submit());
            Fill(app, "eturner", confirmPassword: "");
            Assert.Contains("\"Confirm Password* can not be blank.\"", Submit());
            // An invalid confirmation fails the strength rule before the two passwords are
            // compared.
            Fill(app, "eturner", confirmPassword: "Tulip2026");
            Assert.Contains(rule, Submit());
            // Both passwords are valid but different, so only the match check fails.
            Fill(app, "eturner", confirmPassword: "Tulip#2027");
            Assert.Contains("\"The password entered does not match.\"", Submit());
            // The phone and mobile formats are checked after all the email and password checks.
            Fill(app, "eturner", phone: "555-0142");
            Assert.Contains("\"Invalid Phone Number!\"", Submit());
            Fill(app, "eturner", mobile: "12");
            Assert.Contains("\"Invalid Mobile Number!\"", Submit());

            Assert.Equal("RegMemberCredentialActivity", app.Top);
            Assert.Empty(app.Store.Outbox);
            // No rejected submission created the account or sent mail.
            Assert.Null(app.Store.FindByUsername("eturner"));
        }

        [Fact]
        public void CloseAndBackReturnToTheAddressWithItsEditsWhichReachTheService()
        {
            using var app = new AppSession();
            Eligibility(app, "SIM100", "M100577-01", "07/04/1992");
            app.Device.Type("cityTextView", "Sacramento");
            app.Device.Tap("etStateSpinner");
            app.Device.Item("lvStates", 4);
            app.Device.Type("zipTextView", "95814");
            app.Device.Tap("regcontinue");

            // Closing the credentials screen returns to the address screen with the edited city
            // still there.
            Assert.Contains("cityTextView: EditText \"Sacramento\"", app.Device.Tap("tvCloseRegMemberCredentials"));
            app.Device.Tap("regcontinue");
            // Back from the credentials screen also keeps the chosen state and ZIP.
            string profile = app.Device.Back();
            Assert.Equal("RegProfileInformationActivity", app.Top);
            Assert.Contains("etStateSpinner: TextView \"CA\"", profile);
            Assert.Contains("zipTextView: EditText \"95814\"", profile);

            app.Device.Tap("regcontinue");
            app.Device.Tap("tNCErrorTextView");
            app.Device.Tap("backBtn");
            Fill(app, "eturner");
            app.Device.Tap("regProceed");
            // The stored record holds the edited address, not the one prefilled by the eligibility
            // lookup.
            var m = app.Store.FindByUsername("eturner");
            Assert.Equal("Sacramento", m["City"].ToString());
            Assert.Equal("CA", m["State"].ToString());
            Assert.Equal("95814", m["Zip"].ToString());
        }

        [Fact]
        public void ActivateWithTheMailedPasscodeThenSetPinAndSignIn()
        {
            using var app = new AppSession();
            Register(app);
            // A blank passcode is rejected on the screen. A wrong six-digit one is rejected as
            // failing verification.
            Assert.Contains("\"Warning!\" \"Please provide passcode.\"", Alert(app, () => app.Device.Tap("btnVerifyPasscode")));
            app.Device.Type("etPasscode", "000000");
            Assert.Contains("\"Failed!\" \"Unable to verify your passcode, please enter valid passcode.\"", Alert(app, () => app.Device.Tap("btnVerifyPasscode")));

            // The last mail in the outbox is the one registration sent, so its passcode activates
            // the account.
            app.Device.Type("etPasscode", Passcode(app.Store.Outbox.Last()["Body"].ToString()));
            Assert.Contains("\"Success!\" \"Your account has been activated.\"", app.Device.Tap("btnVerifyPasscode"));
            Assert.Equal("True", app.Store.FindByUsername("eturner")["IsActive"].ToString());
            app.Device.Press("OK");
            Assert.Equal("SetAppPasscodeActivity", app.Top);
            // Activation caches neither the password preference nor the password inside the member
            // details.
            Assert.Empty(app.Prefs.GetString("Password", ""));
            Assert.DoesNotContain("Tulip#2026", app.Prefs.GetString("MemberDetails", ""));

            // The cached registration carries no token, so the first signed-in call sends the member to sign in.
            app.Device.Type("etSetpasscode", "2468");
            app.Device.Type("etConfirmPasscode", "2468");
            app.Device.Tap("btnSetPasscode");
            // Setting the app passcode ends on the home screen.
            Assert.Equal("HomeActivity", app.Top);
            app.SignIn("eturner", "Tulip#2026");
            // The token that sign-in stored maps back to the new member on the service side.
            Assert.Equal("eturner", app.Store.MemberForToken(app.Prefs.GetString("AuthToken", ""))["userName"].ToString());
            Assert.Contains("\"userName\":\"eturner\"", app.Prefs.GetString("MemberDetails", ""));
            // After signing in, the app moves off the home screen.
            Assert.NotEqual("HomeActivity", app.Top);
        }

        [Fact]
        public void ChangeTheConfirmationEmailChecksItStoresItAndMailsTheNextPasscodeThere()
        {
            using var app = new AppSession();
            Register(app);
            app.Device.Type("etNewEmail", "");
            // A blank new email and a malformed one are rejected before any update is made.
            Assert.Contains("\"Warning!\" \"Please provide email.\"", Alert(app, () => app.Device.Tap("btnUpdEmail")));
            app.Device.Type("etNewEmail", "emily@mail");
            Assert.Contains("\"Warning!\" \"Please enter valid email address.\"", Alert(app, () => app.Device.Tap("btnUpdEmail")));

            app.Device.Type("etNewEmail", "emily.turner@mail.example");
            Assert.Contains("\"Success!\" \"Your email address has been updated.\"", Alert(app, () => app.Device.Tap("btnUpdEmail")));
            var m = app.Store.FindByUsername("eturner");
            Assert.Equal("emily.turner@mail.example", m["emailaddress"].ToString());
            // The address is updated on the record, and the next passcode mail goes to the new
            // address.
            Assert.Equal("emily.turner@mail.example", app.Store.Outbox.Last()["To"].ToString());
        }

        [Fact]
        public void ResendTheConfirmationMailsTheCurrentPasscode()
        {
            using var app = new AppSession();
            Register(app);
            Assert.Contains("\"Success!\" \"An email has been sent to the address associated with your account. Follow the instructions within the email to complete the registration process.\"",
                app.Device.Tap("btnResend"));
            // Two mails: the one sent at registration and the one sent by the resend.
            Assert.Equal(2, app.Store.Outbox.Count);
            var mail = app.Store.Outbox.Last();
            Assert.Equal("eturner@mail.example", mail["To"].ToString());
            // The resent mail carries the passcode already on the record, not a new one.
            Assert.Equal(app.Store.FindByUsername("eturner")["Passcode"].ToString(), Passcode(mail["Body"].ToString()));
        }

        // A server error (500) or a dropped connection (0) on each request of the credential and activation screens.
        [Fact]
        public void AFailedRegistrationRequestClosesTheProgressAndShowsTheNetworkError()
        {
            using var app = new AppSession();
            void Failing(string route, string id)
            {
                // Each button is tried with a server error and then with a dropped connection. The
                // progress dialog must be gone, no crash must show, and the network error must
                // offer OK.
                foreach (int status in new[] { 500, 0 })
                {
                    app.Fail(route, status);
                    string screen = app.Device.Tap(id);
                    app.Fail(null);
                    Assert.DoesNotContain("progress:", screen);
                    Assert.DoesNotContain("CRASH", screen);
                    Assert.Contains("\"Network Error, Please try again in a few moments.\" [OK]", screen);
                    app.Device.Press("OK");
                }
            }
            ToCredentials(app);
            Failing("MemberAccountSettings/PaperlessTerms", "tNCErrorTextView");
            // The real tap on the terms opens the viewer, which the registration needs before it
            // can proceed.
            app.Device.Tap("tNCErrorTextView");
            app.Device.Tap("backBtn");
            Fill(app, "eturner");
            Failing("MemberDefault/IOSSubmitRegistrationDetails", "regProceed");
            // Failed submissions leave the member on the credentials screen, and the next real tap
            // reaches activation.
            Assert.Equal("RegMemberCredentialActivity", app.Top);
            app.Device.Tap("regProceed");

            // A passcode is typed so the verify tap gets past the blank check and actually sends a
            // request.
            app.Device.Type("etPasscode", "000000");
            Failing("MemberAccountSettings/ConfirmMobileUser", "btnVerifyPasscode");
            // The email update sends the address prefilled in etNewEmail, so it also reaches the
            // service.
            Failing("MemberDefault/UpdateUserEmail", "btnUpdEmail");
            Failing("MemberDefault/IOSResendConfirmation", "btnResend");
            Assert.Equal("RegMemberVerificationActivity", app.Top);
        }

        [Fact]
        public void SigningInBeforeActivationOpensTheActivationScreen()
        {
            using var app = new AppSession();
            // The seeded account exists but is not activated, so sign-in stops with this alert. OK
            // opens activation with the account's email prefilled.
            Assert.Contains("\"Account has already been created and awaiting for verification.\"", app.SignIn("msmith", "Welc0me#2026"));
            Assert.Contains("etNewEmail: EditText \"msmith@mail.example\"", app.Device.Press("OK"));
            Assert.Equal("RegMemberVerificationActivity", app.Top);

            // Activated here, the signed-in session goes on with no password stored, and the service checks the current one on a change.
            app.Device.Type("etPasscode", "482913");
            app.Device.Tap("btnVerifyPasscode");
            app.Device.Press("OK");
            // Activation after sign-in does not put the password into the cached details either.
            Assert.DoesNotContain("Welc0me#2026", app.Prefs.GetString("MemberDetails", ""));
            app.Device.Type("etSetpasscode", "2468");
            app.Device.Type("etConfirmPasscode", "2468");
            app.Device.Tap("btnSetPasscode");
            app.Device.Scroll("SCROLLER_ID");
            app.Device.Check("chk_communnication");
            app.Device.Check("chk_TiLa");
            app.Device.Tap("btn_Submit");
            app.Device.Menu("home");
            app.Device.Item("leftDrawer", 1);
            app.Device.Tap("txtUserInfo");
            app.Device.Tap("txtuserInfo");
            app.Device.Tap("tvEdit");
            // The change succeeds with the sign-in password as the current one, although the app
            // never cached it.
            app.Device.Type("edtetPassword", "Welc0me#2026");
            app.Device.Type("edtNewPassword", "Harb0r#Light");
            app.Device.Type("edtConfirmpwd", "Harb0r#Light");
            Assert.Contains("\"Success!\" \"Your password has been updated.\"", app.Device.Tap("btnSubmitProfile"));
            Assert.Equal("Harb0r#Light", app.Store.FindByUsername("msmith")["Password"].ToString());
        }

        [Fact]
        public void PhoneLinkDialsAndCancelOrBackReturnHome()
        {
            using var app = new AppSession();
            app.SignIn("msmith", "Welc0me#2026");
            app.Device.Press("OK");
            app.Device.Tap("tvPhoneNumber");
            // Tapping the phone number starts exactly one outside intent: a dial with the number
            // as a tel URI.
            var dial = Assert.Single(app.Device.OutsideIntents);
            Assert.Equal("android.intent.action.DIAL", dial.Action);
            Assert.Equal("tel:1-800-555-0101", dial.Data.ToString());

            // Cancel leaves activation and returns home.
            app.Device.Tap("tvCancel");
            Assert.Equal("HomeActivity", app.Top);

            app.SignIn("msmith", "Welc0me#2026");
            app.Device.Press("OK");
            // Back on activation asks before exiting. No keeps the screen, while a second Back
            // answered Yes returns home.
            Assert.Contains("\"Do you want to exit?\"", app.Device.Back());
            app.Device.Press("No");
            Assert.Equal("RegMemberVerificationActivity", app.Top);
            app.Device.Back();
            app.Device.Press("Yes");
            Assert.Equal("HomeActivity", app.Top);
        }
    }
}
