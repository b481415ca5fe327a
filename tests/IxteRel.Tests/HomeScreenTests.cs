/*
 * Exercises the home screen of a signed-in member through an emulated device and a member store:
 * the summary figures, the current and past statements, statement filters, refresh, the drawer,
 * PIN change, and sign-out when the service rejects the token. Most tests sign in to the landing
 * screen, drive the device and read fields from the returned screen text with Text. Some tests
 * edit the store under its Sync lock, or change the saved preferences, between steps. They then
 * refresh with the settings menu so the screen reloads. Failure tests inject a failing route,
 * check the alert, then clear the failure and check the button works again.
 */
using System;
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using AndroidHost;
using SimplicityApi;
using Xunit;

namespace IxteRel.Tests
{
    /// <summary>The home screen: summary and statement history tabs, documents, refresh, drawer, change PIN, 401.</summary>
    public class HomeScreenTests
    {
        /// <summary>The text of the first view with that id on the screen.</summary>
        static string Text(string screen, string id) => Regex.Match(screen, "(?m)" + id + @": \w+ ""([^""]*)""").Groups[1].Value;

        /// <summary>
        /// The signed-in member's record in the store, used to read or edit its statements.
        /// </summary>
        static JsonObject Jdoe(AppSession app) => app.Store.FindByUsername("jdoe");

        [Fact]
        public void SummaryTabShowsTheAccountFromTheService()
        {
            using var app = new AppSession();
            // jdoe's newest statement (5003): 120.00 before, 100.00 paid, 10.00 credits, 96.40 new, 412.50 by the employer;
            // 25.00 paid on 12/05 since then (the pending 12/09 payment does not count).
            string s = app.SignInToLanding("jdoe", "Passw0rd!");
            Assert.Equal("12/25/2026", Text(s, "tvMemberDueDate"));
            // Current balance is the statement balance less the payments received since then:
            // 106.40 - 25.00 = 81.40. The total-due fields repeat this figure.
            Assert.Equal("$81.40", Text(s, "tvCurrentBalance"));
            Assert.Equal("$81.40", Text(s, "tvTotalAmountDueMain"));
            Assert.Equal("11/01/2026-11/30/2026", Text(s, "tvStatementPeriod"));
            // Medical charges are the employer's share plus the member's new charges: 412.50 +
            // 96.40 = 508.90.
            Assert.Equal("$508.90", Text(s, "tvMedicalCharges"));
            Assert.Equal("Amount Paid by Acme Tools Inc:", Text(s, "tvAmountPaidByTitle"));
            Assert.Equal("$412.50", Text(s, "tvAmountPaidBy"));
            Assert.Equal("$96.40", Text(s, "tvNewChargesYouOwe"));
            Assert.Equal("$120.00", Text(s, "tvLastStatementBalance"));
            Assert.Equal("Payment received on 12/05/2026:", Text(s, "tvPaymentReceivedText"));
            // Payments and credits appear in parentheses as deductions.
            Assert.Equal("($25.00)", Text(s, "tvPaymentReceived"));
            Assert.Equal("($10.00)", Text(s, "tvCreditAdjustment"));
            // Adjusted balance is the previous balance less the payment and credits on the
            // statement: 120.00 - 100.00 - 10.00 = 10.00.
            Assert.Equal("$10.00", Text(s, "tvAdjustedBalance"));
            Assert.Equal("$0.00", Text(s, "tvLateChargeAmount"));
            Assert.Equal("$96.40", Text(s, "tvNewCharges"));
            // Statement balance adds the late charge and new charges to it: 10.00 + 0.00 + 96.40 =
            // 106.40.
            Assert.Equal("$106.40", Text(s, "tvStatementBalance"));
            Assert.Equal("Amount Due by 12/25/2026:", Text(s, "tvTotalAmountDueTitle"));
            Assert.Equal("$81.40", Text(s, "tvTotalAmountDue"));
        }

        [Fact]
        public void ViewStatementOpensTheCurrentStatementOrSaysThereIsNone()
        {
            using var app = new AppSession();
            app.SignInToLanding("jdoe", "Passw0rd!");
            // Document turns the screen returned by the tap into the viewer's text; Back then
            // returns to the landing screen.
            string pdf = app.Document(app.Device.Tap("btnViewStatements"));
            Assert.Contains("Statement: 5003", pdf);
            Assert.Contains("Statement period: 11/01/2026 - 11/30/2026", pdf);
            app.Device.Tap("ivAPBack");

            // The store is changed under its Sync lock, which guards it against concurrent use.
            // The settings menu then reloads the landing data, which now has no statements.
            lock (app.Store.Sync) ((JsonArray)Jdoe(app)["Statements"]).Clear();
            app.Device.Menu("menu_settings");
            // With no statement the button shows an alert, and the app stays on the landing
            // screen.
            Assert.Contains("\"No Statements have been generated.\"", app.Device.Tap("btnViewStatements"));
            Assert.Equal("LandingActivity", app.Top);
        }

        [Fact]
        public void StatementHistoryExpandsOneStatementAtATime()
        {
            using var app = new AppSession();
            app.SignInToLanding("jdoe", "Passw0rd!");
            // Tab 3 lists statement periods newest first; each row line starts with its group
            // index.
            string s = app.Device.Item("tabs", 3);
            Assert.Contains("0: tvStatementHistoryRowTitle: TextView \"11/01/2026-11/30/2026\"", s);
            Assert.Contains("1: tvStatementHistoryRowTitle: TextView \"10/01/2026-10/31/2026\"", s);
            Assert.Contains("2: tvStatementHistoryRowTitle: TextView \"09/01/2026-09/30/2026\"", s);

            // Opening group 0 shows its child row, numbered "0.0", with the delivery date and the
            // amount due.
            s = app.Device.Item("statements_listView", 0);
            Assert.Contains("0.0: TextView \"Delivered On:\" | tvStatementHistoryDataDeliveredDate: TextView \"12/03/2026\" | TextView \"Amount Due:\" | tvStatementHistoryDataAmountDue: TextView \"$106.40\"", s);
            // Opening the next group closes the previous one, so the earlier child row must be
            // gone from the screen.
            s = app.Device.Item("statements_listView", 1);
            Assert.DoesNotContain("0.0:", s);
            Assert.Contains("1.0: TextView \"Delivered On:\" | tvStatementHistoryDataDeliveredDate: TextView \"11/03/2026\" | TextView \"Amount Due:\" | tvStatementHistoryDataAmountDue: TextView \"$120.00\"", s);
            s = app.Device.Item("statements_listView", 2);
            Assert.DoesNotContain("1.0:", s);
            Assert.Contains("2.0: TextView \"Delivered On:\" | tvStatementHistoryDataDeliveredDate: TextView \"10/03/2026\"", s);
            Assert.DoesNotContain("CRASH", s);
        }

        [Fact]
        public void FilterStatementHistoryByDates()
        {
            using var app = new AppSession();
            app.SignInToLanding("jdoe", "Passw0rd!");
            app.Device.Item("tabs", 3);
            app.Device.Tap("tvStatementHistorySearch");
            // Clear empties a picked date field, which Text reads as "".
            app.Device.Tap("etStatementHistoryDateFrom");
            app.Device.Date("01/01/2020");
            Assert.Equal("", Text(app.Device.Tap("btnStatementHistoryClear"), "etStatementHistoryDateFrom"));

            app.Device.Tap("etStatementHistoryDateFrom");
            app.Device.Date("10/01/2026");
            app.Device.Tap("etStatementHistorDateTo");
            // Date returns the screen after the pick, so the written field can be read at once.
            Assert.Equal("10/31/2026", Text(app.Device.Date("10/31/2026"), "etStatementHistorDateTo"));
            // A range covering one period leaves only that row, at index 0.
            string s = app.Device.Tap("btnStatementHistorySearch");
            Assert.Contains("0: tvStatementHistoryRowTitle: TextView \"10/01/2026-10/31/2026\"", s);
            Assert.DoesNotContain("1: tvStatementHistoryRowTitle", s);

            app.Device.Tap("tvStatementHistorySearch");
            app.Device.Tap("etStatementHistoryDateFrom");
            app.Device.Date("01/01/2025");
            app.Device.Tap("etStatementHistorDateTo");
            app.Device.Date("02/01/2025");
            // A range with no statement shows an alert instead of an empty list.
            s = app.Device.Tap("btnStatementHistorySearch");
            Assert.Contains("\"Alert!\" \"No records found.\"", s);
        }

        [Fact]
        public void DatesPickedUnderACultureWithAnotherSeparatorAreWrittenWithSlashes()
        {
            // The culture is cloned because GetCultureInfo returns a read-only instance; only the
            // clone's date separator can be changed.
            var culture = (CultureInfo)CultureInfo.GetCultureInfo("en-US").Clone();
            culture.DateTimeFormat.DateSeparator = ".";
            var previous = CultureInfo.DefaultThreadCurrentCulture;
            // DefaultThreadCurrentCulture applies to threads that have not set their own culture.
            // The app's work therefore runs with a dotted separator, and finally restores the
            // previous default so other tests are unaffected.
            CultureInfo.DefaultThreadCurrentCulture = culture;
            try
            {
                using var app = new AppSession();
                app.SignInToLanding("jdoe", "Passw0rd!");
                // A list date must still use slashes under this culture.
                Assert.Equal("12/09/2026", Text(app.Device.Item("tabs", 2), "tvPaymentHistoryRowTitle"));
                // Repeats the same two date picks on the statement, payment and claim search
                // panels. The ids are kept exactly as the app spells them.
                foreach (var (tab, search, from, to) in new[] { (3, "tvStatementHistorySearch", "etStatementHistoryDateFrom", "etStatementHistorDateTo"),
                    (2, "tvPaymentHistorySearch", "etPaymentHistoryDateFrom", "etPaymentHistorDateTo"), (1, "tvClaimHistorySearch", "etClaimHistoryDOSFrom", "etClaimHistoryDOSTo") })
                {
                    app.Device.Item("tabs", tab);
                    app.Device.Tap(search);
                    app.Device.Tap(from);
                    app.Device.Date("10/01/2026");
                    app.Device.Tap(to);
                    string s = app.Device.Date("10/31/2026");
                    // Both fields must be written with slashes whatever separator the culture
                    // uses.
                    Assert.Equal(("10/01/2026", "10/31/2026"), (Text(s, from), Text(s, to)));
                }
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = previous;
            }
        }

        [Fact]
        public void StatementRequestsTheServiceFailsSaySoAndTheButtonWorksAgain()
        {
            const string network = "\"Error!\" \"Network Error, Please try again in a few moments.\"";
            // Runs one failure case in a fresh session. past first opens the first history row,
            // and Fail makes the route answer with the status. After the alert is dismissed,
            // Fail(null) clears the failure, and the same button must then reach its normal
            // result.
            void Fails(bool past, string route, int status, string button, string alert, string after)
            {
                using var app = new AppSession();
                app.SignInToLanding("jdoe", "Passw0rd!");
                if (past) { app.Device.Item("tabs", 3); app.Device.Item("statements_listView", 0); }
                app.Fail(route, status);
                string s = app.Device.Tap(button);
                // No progress indicator may be left after the failure, and the app must not crash.
                Assert.DoesNotContain("progress:", s);
                Assert.DoesNotContain("CRASH", s);
                Assert.Contains(alert, s);
                app.Device.Press("OK");
                app.Fail(null);
                Assert.Contains(after, app.Device.Tap(button));
            }

            // A status of 500 gives the network-error alert. A 200 from the history or send routes
            // must instead give that route's own error message, so the two paths are told apart.
            Fails(false, "MemberProfile/ViewStatement", 500, "btnViewStatements", network, "[DocumentViewerActivity]");
            Fails(true, "MemberProfile/ViewStatementHistory", 500, "btnStatementHistoryDataViewStatement", network, "[DocumentViewerActivity]");
            Fails(true, "MemberProfile/ViewStatementHistory", 200, "btnStatementHistoryDataViewStatement", "\"Error!\" \"Unable to load Data\"", "[DocumentViewerActivity]");
            Fails(true, "MemberProfile/SendStatement", 500, "btnStatementHistoryDataSendStatement", network, "\"Success !\"");
            Fails(true, "MemberProfile/SendStatement", 200, "btnStatementHistoryDataSendStatement", "\"Error !\" \"Unable to send Statement, Please try Later\"", "\"Success !\"");
        }

        [Fact]
        public void ViewAPastStatementAndSendOneByMail()
        {
            using var app = new AppSession();
            app.SignInToLanding("jdoe", "Passw0rd!");
            app.Device.Item("tabs", 3);
            app.Device.Item("statements_listView", 1);
            // The second row is the older statement, whose document shows its own number and
            // amount due.
            string pdf = app.Document(app.Device.Tap("btnStatementHistoryDataViewStatement"));
            Assert.Contains("Statement: 5002", pdf);
            Assert.Contains("Amount due: $120.00", pdf);
            app.Device.Tap("ivAPBack");

            app.Device.Item("tabs", 3);
            app.Device.Item("statements_listView", 0);
            // Sending mails the statement to the member's stored address; exactly one message must
            // reach the outbox.
            string s = app.Device.Tap("btnStatementHistoryDataSendStatement");
            Assert.Contains("\"Success !\" \"Statement sent successfully to jdoe@mail.example\"", s);
            var mail = Assert.Single(app.Store.Outbox);
            Assert.Equal("jdoe@mail.example", mail["To"].ToString());
            Assert.Contains("11/01/2026 - 11/30/2026", mail["Subject"].ToString());
        }

        [Fact]
        public void RefreshReloadsTheTabsAndOfflineSaysNetworkError()
        {
            using var app = new AppSession();
            app.SignInToLanding("jdoe", "Passw0rd!");
            app.Device.Item("tabs", 3);
            // Adds a late fee to the current statement, under the store lock, before refreshing.
            lock (app.Store.Sync) MemberStore.CurrentStatement(Jdoe(app))["LateFee"] = 5.00m;

            // Refresh returns to the summary tab and reloads it, so the balance grows by the fee:
            // 81.40 + 5.00 = 86.40.
            string s = app.Device.Menu("menu_settings");
            Assert.Contains("[Summary]", s);
            Assert.Equal("$5.00", Text(s, "tvLateChargeAmount"));
            Assert.Equal("$86.40", Text(s, "tvCurrentBalance"));
            app.Device.Item("tabs", 3);
            // The statement history reloads as well: 106.40 + 5.00 = 111.40.
            Assert.Equal("$111.40", Text(app.Device.Item("statements_listView", 0), "tvStatementHistoryDataAmountDue"));

            // With the network off, refresh shows a network-error message worded with a period,
            // unlike the alert shown for failing routes.
            app.Device.Network(false);
            Assert.Contains("\"Network Error. Please try again in a few moments.\"", app.Device.Menu("menu_settings"));
        }

        [Fact]
        public void DrawerGoesHomeToProfileToChangePinAndLogsOut()
        {
            using var app = new AppSession();
            app.SignInToLanding("jdoe", "Passw0rd!");
            // The home menu opens the drawer; item 0 closes it and keeps the landing screen on
            // top.
            Assert.Contains("(drawer open)", app.Device.Menu("home"));
            Assert.DoesNotContain("(drawer open)", app.Device.Item("leftDrawer", 0));
            Assert.Equal("LandingActivity", app.Top);

            app.Device.Menu("home");
            app.Device.Item("leftDrawer", 1);
            Assert.Equal("MyProfileActivity", app.Top);
            app.Device.Menu("home");
            // On the profile screen the drawer is addressed by the id "left_drawer".
            app.Device.Item("left_drawer", 0);

            app.Device.Menu("home");
            app.Device.Item("leftDrawer", 2);
            Assert.Equal("PasscodeChangeActivity", app.Top);
            // Cancel leaves the change-PIN screen, so the drawer can be used again.
            app.Device.Tap("btnCancelPasscode");

            app.Device.Menu("home");
            // Item 3 logs out: the sign-in screen comes on top, member details are cleared and the
            // logout flag is saved as "True".
            string s = app.Device.Item("leftDrawer", 3);
            Assert.Equal("HomeActivity", app.Top);
            Assert.Equal("", app.Prefs.GetString("MemberDetails", null));
            Assert.Equal("True", app.Prefs.GetString("IsLogout", null));

            // Back from the sign-in screen leaves no activity. Reopening the app shows the sign-in
            // screen with an empty user name.
            Assert.Contains("[no activity]", app.Device.Back());
            s = app.Device.Open();
            Assert.Equal("HomeActivity", app.Top);
            Assert.Contains("editUserName: EditText \"\"", s);
        }

        [Fact]
        public void ChangePinChecksEachFieldAndTheNewPinUnlocks()
        {
            using var app = new AppSession();
            app.SignInToLanding("jdoe", "Passw0rd!");
            app.Device.Menu("home");
            app.Device.Item("leftDrawer", 2);
            // Fills all three fields, taps change and returns the screen that shows the alert. It
            // then dismisses the alert with OK, so the next call starts from the form.
            string Submit(string current, string pin, string confirm)
            {
                app.Device.Type("etCurrentPasscode", current);
                app.Device.Type("etNewPasscode", pin);
                app.Device.Type("etConfirmPasscode", confirm);
                string screen = app.Device.Tap("btnChangePasscode");
                app.Device.Press("OK");
                return screen;
            }

            // The checks run in field order, presence before length. Each call fixes one more
            // field, so each message can only come from the next check.
            Assert.Contains("\"Please provide current PIN.\"", Submit("", "", ""));
            Assert.Contains("\"Please provide four digit current PIN.\"", Submit("24", "", ""));
            Assert.Contains("\"Please provide new PIN.\"", Submit("2468", "", ""));
            Assert.Contains("\"Please provide four digit new PIN.\"", Submit("2468", "13", ""));
            Assert.Contains("\"Please provide confirm PIN.\"", Submit("2468", "1357", ""));
            Assert.Contains("\"Please provide four digit confirm PIN.\"", Submit("2468", "1357", "13"));
            Assert.Contains("\"PIN does not match.\"", Submit("2468", "1357", "7531"));
            // Well-formed input with a wrong current PIN passes every local check and is refused
            // with an alert. The current PIN here is 2468, as the success line shows.
            Assert.Contains("\"Alert!\" \"Current PIN is not correct.\"", Submit("1111", "1357", "1357"));
            Assert.Contains("\"Success!\" \"PIN Updated\"", Submit("2468", "1357", "1357"));

            // Going home and reopening asks for the PIN. The old PIN is refused, and the new one
            // returns to the screen that was open.
            app.Device.Home();
            app.Device.Open();
            Assert.Equal("PasscodeSignInActivity", app.Top);
            app.Device.Type("etPasscodeSign", "2468");
            Assert.Contains("\"Wrong PIN !\"", app.Device.Tap("btnSignPasscode"));
            app.Device.Press("OK");
            app.Device.Type("etPasscodeSign", "1357");
            app.Device.Tap("btnSignPasscode");
            Assert.Equal("PasscodeChangeActivity", app.Top);
        }

        [Fact]
        public void UnknownTokenSignsOutAndBackDoesNotReturnToTheDeadHomeScreen()
        {
            using var app = new AppSession();
            app.SignInToLanding("jdoe", "Passw0rd!");
            // Replaces the saved token with one the service does not know, so the service call
            // made during refresh signs the app out.
            app.Prefs.Edit().PutString("AuthToken", "unknown-token").Apply();
            app.Device.Menu("menu_settings");
            Assert.Equal("HomeActivity", app.Top);
            Assert.Equal("", app.Prefs.GetString("MemberDetails", null));
            Assert.Equal("", app.Prefs.GetString("AuthToken", null));
            Assert.Equal("True", app.Prefs.GetString("IsLogout", null));

            string s = "";
            // Presses Back up to six times until no activity is left. No press may crash or bring
            // the landing screen back.
            for (int i = 0; i < 6 && !s.Contains("[no activity]"); i++)
            {
                s = app.Device.Back();
                Assert.DoesNotContain("CRASH", s);
                Assert.DoesNotContain("LandingActivity", s);
            }
            Assert.Contains("[no activity]", s);
        }

        [Fact]
        public void SendStatementWithAnUnknownTokenSignsOut()
        {
            using var app = new AppSession();
            app.SignInToLanding("jdoe", "Passw0rd!");
            app.Device.Item("tabs", 3);
            app.Device.Item("statements_listView", 0);
            app.Prefs.Edit().PutString("AuthToken", "unknown-token").Apply();
            // The send fails on the unknown token: sign-out runs and no mail reaches the outbox.
            app.Device.Tap("btnStatementHistoryDataSendStatement");
            Assert.Equal("HomeActivity", app.Top);
            Assert.Equal("", app.Prefs.GetString("MemberDetails", null));
            Assert.Equal("True", app.Prefs.GetString("IsLogout", null));
            Assert.Empty(app.Store.Outbox);
        }

        [Fact]
        public void UnknownTokenOnAClaimRowTheContactDialogOrASavedMethodSignsOutAndClosesThatScreen()
        {
            // Runs one sign-out case in a fresh session. profile chooses between the saved-payment
            // screen and the landing screen, and a saved method is seeded. open then reaches the
            // button, and the token is replaced just before the tap.
            void SignsOut(bool profile, Action<Device> open, string button, string below)
            {
                using var app = new AppSession();
                if (profile) app.SignInToProfile("jdoe", "Passw0rd!").Device.Tap("txtSavedPayment"); else app.SignInToLanding("jdoe", "Passw0rd!");
                SavedPaymentMethodsTests.SeedCopy(app, 7003, 7060, "Payroll", "False");
                open(app.Device);
                app.Prefs.Edit().PutString("AuthToken", "unknown-token").Apply();
                // The progress text must not stay on screen after the sign-out.
                Assert.DoesNotContain("Fetching Data", app.Device.Tap(button));
                Assert.Equal("HomeActivity", app.Top);
                Assert.Equal(("", "", "True"), (app.Prefs.GetString("MemberDetails", null), app.Prefs.GetString("AuthToken", null), app.Prefs.GetString("IsLogout", null)));
                // The screen where the tap happened is closed, so Back shows what lies below it.
                // That is nothing for the landing cases and the payment info screen for the
                // saved-method cases.
                Assert.StartsWith(below, app.Device.Back());
            }

            SignsOut(false, d => { d.Item("tabs", 1); d.Item("lvClaimHistory", 1); }, "btnViewEOB", "[no activity]");
            SignsOut(false, d => { d.Item("tabs", 1); d.Item("lvClaimHistory", 3); d.Tap("btnContactSimplicity"); d.Type("txtContactMsg", "Why?"); }, "SubmitButton", "[no activity]");
            SignsOut(true, d => { d.Tap("txtCardInfo"); d.Item("cardExpListView", 1); }, "btnMark", "[PaymentInfoActivity]");
            SignsOut(true, d => { d.Tap("txtCardInfo"); d.Item("cardExpListView", 1); }, "btnDelete", "[PaymentInfoActivity]");
            SignsOut(true, d => { d.Tap("txtCheckInfo"); d.Item("expandCheckingListView", 1); }, "setDefault", "[PaymentInfoActivity]");
            SignsOut(true, d => { d.Tap("txtCheckInfo"); d.Item("expandCheckingListView", 1); }, "Delete", "[PaymentInfoActivity]");
        }
    }
}
