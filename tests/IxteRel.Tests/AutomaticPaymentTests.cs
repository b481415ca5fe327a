/*
 * Walks My Profile's Automatic Payments and Payment Plan Enrollment screens for two seeded
 * members. It checks the screen text first and then the member record the service stored. Profile
 * gives a session already on My Profile. Read, Setting and Automate read that record under the
 * store's Sync lock, and Setting finds one saved payment method by its InsuredPaymentSettingRID.
 * Choose walks the enrolment flow up to a chosen method and saved entry, so a test can go on to
 * review and submit. Failure tests arm AppSession.Fail just before the tap that calls the route,
 * and each Fail replaces the one before it.
 */
using System.Linq;
using System.Text.Json.Nodes;
using SimplicityApi;
using Xunit;

namespace IxteRel.Tests
{
    /// <summary>My Profile → Automatic Payments and Payment Plan Enrollment, against the service stand-in.</summary>
    public class AutomaticPaymentTests
    {
        // Sign in, set the PIN, and open My Profile from the drawer.
        static AppSession Profile(string user, string password) => new AppSession().SignInToProfile(user, password);

        /// <summary>
        /// Reads one field of the member record as a string while holding Store.Sync, the same lock
        /// the tests take when they change the store.
        /// </summary>
        static string Read(AppSession app, string user, string key)
        {
            lock (app.Store.Sync) return J.S(app.Store.FindByUsername(user), key);
        }

        // Call under app.Store.Sync.
        static JsonObject Setting(AppSession app, string user, long settingRid) =>
            J.Arr(app.Store.FindByUsername(user), "PaymentSettings").Select(s => s.AsObject())
                .First(s => J.L(s, "InsuredPaymentSettingRID") == settingRid);

        /// <summary>
        /// Enumerable.First throws when no saved method has the RID. The RIDs used below must
        /// therefore exist in the seeded data: 7001 to 7003 for jdoe and 7102 for agarcia.
        /// </summary>
        static string Automate(AppSession app, string user, long settingRid)
        {
            lock (app.Store.Sync) return J.S(Setting(app, user, settingRid), "Automate");
        }

        // From My Profile: start enrolling and pick the method and the saved entry.
        static void Choose(AppSession app, string method, string entry)
        {
            // Opens the summary, starts enrolment, then picks the method and the entry from their
            // popups. Entry labels are the masked number, a hyphen and the description.
            app.Device.Tap("txtAutoPayment");
            app.Device.Tap("buttonSelectPayment");
            app.Device.Tap("SelectPaymentMethod");
            app.Device.Press(method);
            app.Device.Tap("useCardAccountEndingIn");
            app.Device.Press(entry);
        }

        [Fact]
        public void SummaryShowsMethodAmountAndScheduleWithTermsAndPhone()
        {
            using var app = Profile("agarcia", "Sunfl0wer$");
            var screen = app.Device.Tap("txtAutoPayment");
            // agarcia is seeded as enrolled, so the summary shows her method, amount and date
            // rather than the enrol button.
            Assert.Contains("\"Ana’s SIMPLICITY Automatic Payment Summary\"", screen);
            Assert.Contains("textViewAPPaymentMethod: TextView \"Account ending in 3321\"", screen);
            Assert.Contains("textViewAutoPayAmountDue: TextView \"$75.00\"", screen);
            Assert.Contains("textViewAutoPayScheduledfor: TextView \"12/20/2026\"", screen);

            // The phone number opens the dialer through a DIAL intent instead of placing a call.
            Assert.Contains("intent: android.intent.action.DIAL tel:1-800-555-0100", app.Device.Tap("textViewPhoneNumber"));
            // The terms open in the document viewer, and the viewer's URL names the
            // AutomaticPayment PDF.
            screen = app.Device.Tap("textViewAutoPayTNC");
            Assert.Equal("DocumentViewerActivity", app.Top);
            Assert.Contains("%2Fdocs%2Fterms%2FAutomaticPayment.pdf", screen);
        }

        [Fact]
        public void EnrollChecksTheChoiceThenStoresTheCardAndTheSummaryShowsIt()
        {
            using var app = Profile("jdoe", "Passw0rd!");
            app.Device.Tap("txtAutoPayment");
            app.Device.Tap("buttonSelectPayment");
            // Next checks in order that a method is chosen, then an account for Check Payment,
            // then a card for Card Payment.
            Assert.Contains("\"Please select your Payment Method\"", app.Device.Tap("APNextButton"));
            app.Device.Press("OK");
            app.Device.Tap("SelectPaymentMethod");
            app.Device.Press("Check Payment");
            Assert.Contains("\"Please select your Account details\"", app.Device.Tap("APNextButton"));
            app.Device.Press("OK");
            app.Device.Tap("SelectPaymentMethod");
            app.Device.Press("Card Payment");
            Assert.Contains("\"Please select your Card details\"", app.Device.Tap("APNextButton"));
            app.Device.Press("OK");
            app.Device.Tap("useCardAccountEndingIn");
            app.Device.Press("XXXX4242-Visa");

            // The review names the masked card and the payment day before anything is stored.
            var screen = app.Device.Tap("APNextButton");
            Assert.Contains("\"You are enabling Auto Pay as your payment method using Card ending in XXXX4242\"", screen);
            Assert.Contains("\"Your payment will occur on the 25th of each month\"", screen);
            Assert.Contains("SIMPLICITY Automatic Payment Terms and Conditions", screen);

            // Submit first asks for agreement to the terms. Only Yes sends the update.
            Assert.Contains("\"I Agree to the Terms and Conditions\"", app.Device.Tap("buttonAPReviewSubmit"));
            screen = app.Device.Press("Yes");
            Assert.Contains("\"Congratulations John!\"", screen);
            Assert.Contains("using Visa ending in XXXX4242", screen);
            // Both the member's IsAutomaticPay flag and the chosen setting 7001 become "True".
            Assert.Equal("True", Read(app, "jdoe", "IsAutomaticPay"));
            Assert.Equal("True", Automate(app, "jdoe", 7001));

            app.Device.Tap("tvAutoPayClose");
            // The summary shows only the last four digits, where the review showed the masked XXXX
            // form.
            Assert.Contains("textViewAPPaymentMethod: TextView \"Card ending in 4242\"", app.Device.Tap("txtAutoPayment"));
        }

        [Fact]
        public void EditStartsFromTheCurrentMethodAndOffersNewCardOrAccount()
        {
            using var app = Profile("agarcia", "Sunfl0wer$");
            app.Device.Tap("txtAutoPayment");
            // Edit preselects the current method, agarcia's check account ending 3321.
            var screen = app.Device.Tap("buttonEdit");
            Assert.Contains("SelectPaymentMethod: TextView \"Check Payment\"", screen);
            Assert.Contains("useCardAccountEndingIn: TextView \"XXXX3321-Credit Union\"", screen);

            // EnterNewCardInfor opens the form for the chosen method: AddChecking under Check
            // Payment and AddNewCard under Card Payment.
            app.Device.Tap("EnterNewCardInfor");
            Assert.Equal("AddChecking", app.Top);
            app.Device.Tap("txtCheckCancel");
            app.Device.Tap("SelectPaymentMethod");
            app.Device.Press("Card Payment");
            app.Device.Tap("EnterNewCardInfor");
            Assert.Equal("AddNewCard", app.Top);
        }

        [Fact]
        public void ARefusedMethodLeavesTheFailureAlertInSight()
        {
            using var app = Profile("jdoe", "Passw0rd!");
            Choose(app, "Card Payment", "XXXX4444-OldMC"); // expired 03/24
            app.Device.Tap("APNextButton");
            app.Device.Tap("buttonAPReviewSubmit");

            // The service refuses the card. The failure alert stays on the review screen, and
            // neither the member nor setting 7002 is marked automatic.
            Assert.Contains("dialog: \"Payment Status\" \"Update Unsuccessful\"", app.Device.Press("Yes"));
            Assert.Equal("AutomaticPaymentReviewDetails", app.Top);
            Assert.Equal("False", Read(app, "jdoe", "IsAutomaticPay"));
            Assert.Equal("False", Automate(app, "jdoe", 7002));
        }

        [Fact]
        public void CancelClearsAutomaticPaymentsAfterTheWarning()
        {
            using var app = Profile("agarcia", "Sunfl0wer$");
            app.Device.Tap("txtAutoPayment");
            app.Device.Tap("buttonCancel");
            // No on the warning leaves automatic payments on.
            app.Device.Press("No");
            Assert.Equal("True", Read(app, "agarcia", "IsAutomaticPay"));

            app.Device.Tap("buttonCancel");
            // Yes clears both the member's flag and setting 7102.
            Assert.Contains("\"Automatic payment Cancellation Confirmed\"", app.Device.Press("Yes"));
            Assert.Equal("False", Read(app, "agarcia", "IsAutomaticPay"));
            Assert.Equal("False", Automate(app, "agarcia", 7102));

            // Once no longer enrolled, the summary offers Select Payment again.
            app.Device.Press("Continue");
            Assert.Contains("buttonSelectPayment: Button", app.Device.Tap("txtAutoPayment"));
        }

        [Fact]
        public void AFailedSummaryTermsOrCancelOnTheSummaryClosesTheSpinnerAndSaysSo()
        {
            using var app = Profile("agarcia", "Sunfl0wer$");
            // Only InsuredSummary fails here. The summary's views can still be tapped afterwards
            // for the next two failures.
            app.Fail("MemberProfile/InsuredSummary");
            AppSession.AssertNetworkError(app.Device.Tap("txtAutoPayment"));
            app.Device.Press("OK");
            app.Fail("MemberAccountSettings/PaperlessTerms");
            AppSession.AssertNetworkError(app.Device.Tap("textViewAutoPayTNC"));
            app.Device.Press("OK");
            app.Fail("MemberAccountSettings/UpdateAutomaticPaymentSettings");
            // The cancel warning still appears; the failing call comes on Yes, and IsAutomaticPay
            // stays "True".
            app.Device.Tap("buttonCancel");
            AppSession.AssertNetworkError(app.Device.Press("Yes"));
            Assert.Equal("AutomaticPaymentSetUpActivity", app.Top);
            Assert.Equal("True", Read(app, "agarcia", "IsAutomaticPay"));
        }

        [Fact]
        public void AFailedListOfSavedMethodsSaysSoAndLeavesAnEmptyChoice()
        {
            foreach (int status in new[] { 500, 200 }) // 200 answers with an empty body
            {
                // A new session for each pass, because each pass ends on AddNewCard.
                using var app = Profile("jdoe", "Passw0rd!");
                app.Device.Tap("txtAutoPayment");
                // Armed after the summary has opened, so only the list of saved methods fails.
                app.Fail("MemberAccountSettings/CardInformationList", status);
                AppSession.AssertNetworkError(app.Device.Tap("buttonSelectPayment"));
                app.Device.Press("OK");
                app.Device.Tap("SelectPaymentMethod");
                app.Device.Press("Card Payment");
                // With no saved list, the entry picker opens without crashing. Back closes it, and
                // Next still asks for card details.
                Assert.DoesNotContain("CRASH", app.Device.Tap("useCardAccountEndingIn"));
                app.Device.Back();
                Assert.Contains("\"Please select your Card details\"", app.Device.Tap("APNextButton"));
                app.Device.Press("OK");
                app.Device.Tap("EnterNewCardInfor");
                Assert.Equal("AddNewCard", app.Top);
            }
        }

        [Fact]
        public void AnAccountWhoseDescriptionHasAHyphenCanBeChosen()
        {
            using var app = Profile("jdoe", "Passw0rd!");
            // Puts a hyphen into the description of setting 7003 under the lock. The closing quote
            // in the expected review text ensures that only XXXX6789 follows "ending in".
            lock (app.Store.Sync) Setting(app, "jdoe", 7003)["Description"] = "Checking-Joint";
            Choose(app, "Check Payment", "XXXX6789-Checking-Joint");
            Assert.Contains("using Check ending in XXXX6789\"", app.Device.Tap("APNextButton"));
            app.Device.Tap("buttonAPReviewSubmit");
            Assert.Contains("\"Congratulations John!\"", app.Device.Press("Yes"));
            Assert.Equal("True", Automate(app, "jdoe", 7003));
        }

        [Fact]
        public void AFailedTermsOrUpdateOnTheReviewClosesTheSpinnerAndSaysSo()
        {
            using var app = Profile("jdoe", "Passw0rd!");
            Choose(app, "Card Payment", "XXXX4242-Visa");
            // The terms call made by Next fails, yet the review still opens, as the submit below
            // and the screen check show.
            app.Fail("MemberAccountSettings/AutomaticPaymentTermsConditions");
            AppSession.AssertNetworkError(app.Device.Tap("APNextButton"));
            app.Device.Press("OK");
            app.Fail("MemberAccountSettings/UpdateAutomaticPaymentSettings");
            app.Device.Tap("buttonAPReviewSubmit");
            AppSession.AssertNetworkError(app.Device.Press("Yes"));
            Assert.Equal("AutomaticPaymentReviewDetails", app.Top);
            // Setting 7001 stays "False" after both failures.
            Assert.Equal("False", Automate(app, "jdoe", 7001));
        }

        [Fact]
        public void PlanSummaryShowsTheFiguresAndTheTerms()
        {
            using var app = Profile("agarcia", "Sunfl0wer$");
            // agarcia is seeded as already on the plan, so the summary shows her figures and
            // dates.
            var screen = app.Device.Tap("tvPaymentPlanEnrollment");
            Assert.Contains("\"Ana’s SIMPLICITY Extended Payment Plan Summary\"", screen);
            Assert.Contains("tv_lastUpdated_payment: TextView \"Last Updated on 10/02/2026\"", screen);
            Assert.Contains("tv_totalBalance_payment: TextView \"$940.00\"", screen);
            Assert.Contains("tv_min_payment: TextView \"$75.00\"", screen);
            Assert.Contains("tv_nextPaymentDue_payment: TextView \"12/20/2026\"", screen);
            Assert.Contains("tv_planEnrollment_payment: TextView \"08/14/2026\"", screen);

            Assert.Contains("%2Fdocs%2Fterms%2FPaymentPlan.pdf", app.Device.Tap("tv_Terms_Conditions_summary_payment"));
        }

        [Fact]
        public void EnrollInThePlanSplitsTheBalanceIntoTwelveAndTheMemberReadsAsOnAPlan()
        {
            using var app = Profile("jdoe", "Passw0rd!");
            // jdoe is not on a plan, so the summary offers Enroll.
            Assert.Contains("btn_enroll_payment: Button \"Enroll\"", app.Device.Tap("tvPaymentPlanEnrollment"));
            var screen = app.Device.Tap("btn_enroll_payment");
            Assert.Equal("PaymentPlanAuthActivity", app.Top);
            // The authorisation screen quotes the current minimum of $81.40 due 12/25/2026.
            Assert.Contains("Your current Minimum Payment Amount is $81.40, due by 12/25/2026.", screen);
            Assert.Contains("%2Fdocs%2Fterms%2FPaymentPlan.pdf", app.Device.Tap("txtPaymentPlanAuthTNC"));
            app.Device.Tap("ivAPBack");

            screen = app.Device.Tap("ApproveButton");
            Assert.Equal("PaymentPlanConfirmationActivity", app.Top);
            // The new minimum of $6.78 matches the stored PlanMonthly, and PayFull becomes
            // "False".
            Assert.Contains("\"Your new Minimum Payment Amount* is $6.78 and is due by 12/25/2026 to avoid a late fee.\"", screen);
            Assert.Equal("False", Read(app, "jdoe", "PayFull"));
            Assert.Equal("6.78", Read(app, "jdoe", "PlanMonthly"));

            app.Device.Tap("tvClose");
            screen = app.Device.Tap("tvPaymentPlanEnrollment");
            Assert.Contains("tv_min_payment: TextView \"$6.78\"", screen);
            // The enrolment date shown is MemberStore.Today rather than a seeded date.
            Assert.Contains("tv_planEnrollment_payment: TextView \"" + MemberStore.Today + "\"", screen);
            app.Device.Tap("backButtonToolbar");
            app.Device.Menu("home");
            // From the landing screen the drawer id is left_drawer, and the Pay screen shows the
            // new minimum too.
            app.Device.Item("left_drawer", 0);
            Assert.Contains("tvPayMinimum: TextView \"$6.78\"", app.Device.Tap("btnPay"));
        }

        [Fact]
        public void AFailedPlanSummaryOrTermsClosesTheSpinnerAndSaysSo()
        {
            using (var app = Profile("agarcia", "Sunfl0wer$"))
            {
                app.Fail("MemberProfile/InsuredSummary");
                AppSession.AssertNetworkError(app.Device.Tap("tvPaymentPlanEnrollment"));
                app.Device.Press("OK");
                app.Fail("MemberAccountSettings/PaperlessTerms");
                AppSession.AssertNetworkError(app.Device.Tap("tv_Terms_Conditions_summary_payment"));
            }
            using (var app = Profile("jdoe", "Passw0rd!"))
            {
                // For jdoe the failed summary still leaves the Enroll button. Tapping it meets the
                // same armed failure, so the screen stays on PaymentPlanEnrollmentActivity.
                app.Fail("MemberProfile/InsuredSummary");
                AppSession.AssertNetworkError(app.Device.Tap("tvPaymentPlanEnrollment"));
                app.Device.Press("OK");
                AppSession.AssertNetworkError(app.Device.Tap("btn_enroll_payment"));
                Assert.Equal("PaymentPlanEnrollmentActivity", app.Top);
            }
        }

        [Fact]
        public void AFailedSummaryOnThePlanConfirmationClosesTheSpinner()
        {
            using var app = Profile("jdoe", "Passw0rd!");
            app.Device.Tap("tvPaymentPlanEnrollment");
            app.Device.Tap("btn_enroll_payment");
            app.Fail("MemberProfile/InsuredSummary");
            // Approve still reaches the confirmation even though InsuredSummary now fails. Only
            // the closed spinner is checked, and Close still returns to My Profile.
            var screen = app.Device.Tap("ApproveButton");
            Assert.Equal("PaymentPlanConfirmationActivity", app.Top);
            Assert.DoesNotContain("progress:", screen);
            app.Device.Tap("tvClose");
            Assert.Equal("MyProfileActivity", app.Top);
        }
    }
}
