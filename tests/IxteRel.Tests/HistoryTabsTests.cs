/*
 * Exercises the claim and payment history tabs of a signed-in member through an emulated device,
 * whose screen comes back as text. Each test starts a fresh session on one tab with OnTab. It then
 * drives taps, typing, dialog buttons and date picks, and checks the returned screen text with
 * Texts or plain substring checks. Expected claim figures are computed from the stored claim
 * through Claim and Money, so they follow the store's data instead of fixed amounts. Failures are
 * injected per service route to check the network-error alert.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using SimplicityApi;
using Xunit;

namespace IxteRel.Tests
{
    /// <summary>The home screen's Claim History and Payment History tabs.</summary>
    public class HistoryTabsTests
    {
        /// <summary>
        /// Signs in and selects the tab at the given index of the "tabs" view. The caller owns the
        /// returned session and disposes it with using, so no test shares store or device state
        /// with another.
        /// </summary>
        static AppSession OnTab(int tab)
        {
            var app = new AppSession();
            app.SignInToLanding("jdoe", "Passw0rd!");
            app.Device.Item("tabs", tab);
            return app;
        }

        /// <summary>The texts shown in every view with this id, top to bottom.</summary>
        static string[] Texts(string screen, string id) =>
            Regex.Matches(screen, Regex.Escape(id) + @": \w+ ""([^""]*)""").Select(m => m.Groups[1].Value).ToArray();

        /// <summary>
        /// Looks up the stored claim by number in the member's Claims array. Single throws when no
        /// claim, or more than one, has that number, which fails the test rather than comparing
        /// against the wrong record.
        /// </summary>
        static JsonObject Claim(AppSession app, string number) =>
            J.Arr(app.Store.FindByUsername("jdoe"), "Claims").Select(c => c.AsObject()).Single(c => J.S(c, "ClaimNumber") == number);

        /// <summary>
        /// Formats like the screen's money fields: "n" adds group separators and two decimals under
        /// the current culture, so 1234.5 becomes "$1,234.50" under en-US.
        /// </summary>
        static string Money(decimal d) => "$" + string.Format("{0:n}", d);

        [Fact]
        public void ClaimHistoryListsClaimsAndShowsTheComputedFiguresOfOneAtATime()
        {
            using var app = OnTab(1);
            string screen = app.Device.Screen();
            // Texts keeps screen order, so these arrays check the row order as well as which
            // claims appear.
            Assert.Equal(new[] { "CLM-261120", "CLM-261102", "CLM-261015", "CLM-260901" }, Texts(screen, "tvClaimHistoryRowTitle"));
            Assert.Equal(new[] { "11/20/2026", "11/05/2026", "10/08/2026", "09/14/2026" }, Texts(screen, "tvClaimHistoryRowDate"));

            // Opening group 0 and then group 1 must leave a single set of details, so each detail
            // id below has to match exactly one text.
            app.Device.Item("lvClaimHistory", 0);
            screen = app.Device.Item("lvClaimHistory", 1);  // a second group closes the first
            var c = Claim(app, "CLM-261102");
            Assert.Equal(new[] { "John Doe" }, Texts(screen, "tvClaimHistoryChildPatientName"));
            Assert.Equal(new[] { "Northside Imaging Center" }, Texts(screen, "tvClaimHistoryChildProviderName"));
            Assert.Equal(new[] { "11/05/2026" }, Texts(screen, "tvClaimHistoryChildServiceDate"));
            Assert.Equal(new[] { Money(J.D(c, "BilledCharges")) }, Texts(screen, "tvClaimHistoryChildBilledCharges"));
            Assert.Equal(new[] { Money(J.D(c, "AllowedCharges")) }, Texts(screen, "tvClaimHistoryChildConsideredCharges"));
            Assert.Equal(new[] { Money(J.D(c, "BenefitPayments")) }, Texts(screen, "tvClaimHistoryChildPlanPaid"));
            // Member responsibility is the sum of two stored fields. A deductible of 40 and
            // coinsurance of 12.5 would have to show as "$52.50".
            Assert.Equal(new[] { Money(J.D(c, "Deductible") + J.D(c, "CoInsurance")) }, Texts(screen, "tvClaimHistoryChildMemberResponsibility"));
            // Not payable likewise adds copayments and ineligible amounts, so pairing the wrong
            // fields would fail one of these two lines.
            Assert.Equal(new[] { Money(J.D(c, "CoPayments") + J.D(c, "Ineligible")) }, Texts(screen, "tvClaimHistoryChildNotPayable"));
            Assert.DoesNotContain("CRASH", screen);
        }

        [Fact]
        public void ClaimSearchShowsOnlyMatchingClaimsOrNoRecordsAndClearEmptiesTheFields()
        {
            using var app = OnTab(1);
            // All filters of one search apply together. A patient-name fragment, the prepaid
            // choice picked in a dialog and a service-date range narrow the list to a single
            // claim.
            app.Device.Tap("tvClaimHistorySearch");
            app.Device.Type("etClaimHistoryPatientName", "lily");
            app.Device.Tap("etClaimHistoryPrepaid");
            app.Device.Press("Yes");
            app.Device.Tap("etClaimHistoryDOSFrom");
            app.Device.Date("10/01/2026");
            app.Device.Tap("etClaimHistoryDOSTo");
            app.Device.Date("10/31/2026");
            string screen = app.Device.Tap("btnClaimHistorySearch");
            Assert.Equal(new[] { "CLM-261015" }, Texts(screen, "tvClaimHistoryRowTitle"));

            app.Device.Tap("tvClaimHistorySearch");
            app.Device.Type("etClaimHistoryProviderName", "Nobody Clinic");
            // A provider name that matches nothing shows an alert instead of an empty list; OK
            // dismisses it before the next search.
            Assert.Contains("\"Alert!\" \"No records found.\"", app.Device.Tap("btnClaimHistorySearch"));
            app.Device.Press("OK");

            app.Device.Tap("tvClaimHistorySearch");
            app.Device.Type("etClaimHistoryPatientName", "john");
            app.Device.Tap("etClaimHistoryPrepaid");
            app.Device.Press("No");
            // Clear empties both the typed name and the picker-backed prepaid field, which is a
            // TextView rather than an EditText.
            screen = app.Device.Tap("btnClaimHistoryClear");
            Assert.Contains("etClaimHistoryPatientName: EditText \"\"", screen);
            Assert.Contains("etClaimHistoryPrepaid: TextView \"\"", screen);
        }

        [Fact]
        public void ViewEobOpensTheClaimsDocumentAndAClaimWithoutOneSaysSo()
        {
            using var app = OnTab(1);
            app.Device.Item("lvClaimHistory", 1);
            // Document turns the screen returned by the tap into the opened document's text.
            string doc = app.Document(app.Device.Tap("btnViewEOB"));
            Assert.Contains("SIMPLICITY Explanation of Benefits", doc);
            Assert.Contains("Claim number: CLM-261102", doc);

            app.Device.Tap("ivAPBack");
            app.Device.Item("lvClaimHistory", 0);  // not processed yet: no EOB
            // Without an EOB the tap shows an error alert, and the app stays on the landing
            // screen, as the next line checks.
            Assert.Contains("\"Error!\" \"Unable to load Data\"", app.Device.Tap("btnViewEOB"));
            Assert.Equal("LandingActivity", app.Top);
        }

        [Fact]
        public void ContactSimplicityShowsAnInquiryOrSendsOneTheServiceKeeps()
        {
            using var app = OnTab(1);
            app.Device.Item("lvClaimHistory", 2);
            // A claim that already has an inquiry shows it in a dialog. The \\n sequences are the
            // dialog's line breaks as they appear in the screen text.
            Assert.Contains("\"Contact Simplicity\" \"Inquiry Date: 11/02/2026 \\nException Reason: Billed amount disputed \\nComments: Provider asked to resubmit with corrected code. \\nClaim Number: CLM-261015\"",
                app.Device.Tap("btnContactSimplicity"));
            app.Device.Press("OK");

            app.Device.Item("lvClaimHistory", 3);
            // A claim without an inquiry opens the contact form instead, filled in with its claim
            // number.
            Assert.Contains("tvClaimNumberValue: TextView \"CLM-260901\"", app.Device.Tap("btnContactSimplicity"));
            app.Device.Tap("CancelButton");
            Assert.Null(app.Device.TopDialog);
            app.Device.Tap("btnContactSimplicity");  // opens again after Cancel
            // An empty message is refused with an alert, so nothing reaches the store until a
            // message is typed.
            Assert.Contains("\"Please enter your message.\"", app.Device.Tap("SubmitButton"));
            app.Device.Press("OK");
            app.Device.Type("txtContactMsg", "Why was the deductible applied?");
            Assert.Contains("\"Your message has been sent to Simplicity. We will contact you soon.\"", app.Device.Tap("SubmitButton"));
            app.Device.Press("OK");

            // After a send, the stored claim must carry the exception flag and the comment. The
            // store's outbox must also hold a message whose subject names the claim.
            var c = Claim(app, "CLM-260901");
            Assert.True(J.True(c, "ExceptionFlag"));
            Assert.Equal("Why was the deductible applied?", J.S(c, "Comments"));
            Assert.Contains(app.Store.Outbox, m => J.S(m, "Subject").Contains("CLM-260901"));

            // The settings menu reloads the tabs, so the dialog for the same claim now shows the
            // stored inquiry. This proves the send was kept in the store and not only on screen.
            app.Device.Menu("menu_settings");  // the next claim list comes from the service
            app.Device.Item("tabs", 1);
            app.Device.Item("lvClaimHistory", 3);
            Assert.Contains("Comments: Why was the deductible applied? \\nClaim Number: CLM-260901", app.Device.Tap("btnContactSimplicity"));
        }

        [Fact]
        public void UnpaidClaimCannotBeContactedAboutButAPaidOneOpenedAfterItCan()
        {
            using var app = OnTab(1);
            // Row 0 is an unpaid claim. Its detail shows the contact button disabled, and tapping
            // it is reported as disabled rather than opening a dialog.
            Assert.Contains("btnContactSimplicity: Button \"Contact Simplicity\" (disabled)", app.Device.Item("lvClaimHistory", 0));
            Assert.Contains("btnContactSimplicity is disabled", app.Device.Tap("btnContactSimplicity"));

            // Opening the paid claim reuses the same detail row, so the button must be enabled
            // again and open the form for that claim.
            Assert.DoesNotContain("(disabled)", app.Device.Item("lvClaimHistory", 1));  // its detail row is the unpaid claim's, recycled
            Assert.Contains("tvClaimNumberValue: TextView \"CLM-261102\"", app.Device.Tap("btnContactSimplicity"));
        }

        [Fact]
        public void ClaimAndPaymentRequestsTheServiceFailsOrDropsSayNetworkError()
        {
            // Runs one failure case in its own session. open prepares the screen first, then Fail
            // makes the given route answer with the status, so only the button's own request is
            // hit.
            void Fails(int tab, Action<AndroidHost.Device> open, string route, int status, string button)
            {
                using var app = OnTab(tab);
                open(app.Device);
                app.Fail(route, status);
                AppSession.AssertNetworkError(app.Device.Tap(button));
            }

            // Statuses of 500 and 0 must both end in the same network-error alert. This holds for
            // the EOB and search on the claim tab, and for search and the PDF on the payment tab.
            Fails(1, d => d.Item("lvClaimHistory", 1), "Document/EdocumentforApps", 500, "btnViewEOB");
            Fails(1, d => d.Tap("tvClaimHistorySearch"), "MemberProfile/FilteredclaimHistory", 0, "btnClaimHistorySearch");
            Fails(2, d => d.Tap("tvPaymentHistorySearch"), "MemberProfile/FilteredPaymentHistory", 0, "btnPaymentHistorySearch");
            Fails(2, d => d.Tap("tvPaymentHistorySearch"), "MemberProfile/ViewPaymentPDF", 500, "buttonViewPDF");
            Fails(2, d => d.Tap("tvPaymentHistorySearch"), "MemberProfile/ViewPaymentPDF", 0, "buttonViewPDF");
        }

        [Fact]
        public void PaymentHistoryListsPaymentsWithTheirDetailsOneAtATime()
        {
            using var app = OnTab(2);
            string screen = app.Device.Screen();
            // Payments are listed newest first, one row title per payment.
            Assert.Equal(new[] { "12/09/2026", "12/05/2026", "11/18/2026", "11/05/2026", "10/20/2026" }, Texts(screen, "tvPaymentHistoryRowTitle"));

            app.Device.Item("payments_listView", 0);
            // As with claims, opening group 3 after group 0 must leave only group 3's details, so
            // each id matches one text.
            screen = app.Device.Item("payments_listView", 3);  // a second group closes the first
            Assert.Equal(new[] { "$50.00" }, Texts(screen, "tvPaymentHistoryChildBalanceValue"));
            Assert.Equal(new[] { "Card Payment" }, Texts(screen, "tvPaymentHistoryChildPaymentMethodValue"));
            Assert.Equal(new[] { "4444" }, Texts(screen, "tvPaymentHistoryChildAccountNumberValue"));
            Assert.Equal(new[] { "Declined" }, Texts(screen, "tvPaymentHistoryChildStatusValue"));
        }

        [Fact]
        public void PaymentSearchShowsOnlyMatchingPaymentsOrNoRecords()
        {
            // Status, method and date range combine, leaving one payment.
            using var app = OnTab(2);
            app.Device.Tap("tvPaymentHistorySearch");
            app.Device.Tap("etPaymentHistoryPaymentStatus");
            app.Device.Press("Paid");
            app.Device.Tap("etPaymentHistoryPaymentMethod");
            app.Device.Press("Card Payment");
            app.Device.Tap("etPaymentHistoryDateFrom");
            app.Device.Date("11/01/2026");
            app.Device.Tap("etPaymentHistorDateTo");
            app.Device.Date("12/31/2026");
            Assert.Equal(new[] { "12/05/2026" }, Texts(app.Device.Tap("btnPaymentHistorySearch"), "tvPaymentHistoryRowTitle"));

            app.Device.Tap("tvPaymentHistorySearch");
            // Only the status is picked again before this search; a declined status must find a
            // single payment.
            app.Device.Tap("etPaymentHistoryPaymentStatus");
            app.Device.Press("Declined Payment");
            Assert.Equal(new[] { "11/05/2026" }, Texts(app.Device.Tap("btnPaymentHistorySearch"), "tvPaymentHistoryRowTitle"));

            app.Device.Tap("tvPaymentHistorySearch");
            app.Device.Tap("etPaymentHistoryPaymentStatus");
            app.Device.Press("Pending");
            app.Device.Tap("etPaymentHistoryPaymentMethod");
            app.Device.Press("Card Payment");
            // A status and method pair with no payment shows an alert. Its title is expected as
            // "Alert !" with a space, unlike the claim search's "Alert!".
            Assert.Contains("\"Alert !\" \"No records found.\"", app.Device.Tap("btnPaymentHistorySearch"));
        }

        [Fact]
        public void PaymentHistoryPdfListsThePaymentsTheFiltersMatch()
        {
            using var app = OnTab(2);
            app.Device.Tap("tvPaymentHistorySearch");
            app.Device.Tap("etPaymentHistoryPaymentMethod");
            app.Device.Press("Check Payment");
            // The PDF follows the current filter choice: both check-payment batch numbers appear
            // and no card payment does.
            string doc = app.Document(app.Device.Tap("buttonViewPDF"));
            Assert.Contains("SIMPLICITY Payment History", doc);
            Assert.Contains("BP26111801", doc);
            Assert.Contains("BP26120901", doc);
            Assert.DoesNotContain("Card Payment", doc);
        }
    }
}
