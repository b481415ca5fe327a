using System;
using System.Linq;
using System.Text.Json.Nodes;
using Android.App;
using SimplicityApi;
using Xunit;

namespace IxteRel.Tests
{
    /// <summary>Pay Now: the payment screen, saved and new cards and accounts, confirmation and receipt.</summary>
    public class PayNowTests
    {
        static readonly string Today = DateTime.Now.ToString("MM'/'dd'/'yyyy");

        static AppSession PayNow(string user, string pw)
        {
            var app = new AppSession();
            app.SignInToLanding(user, pw);
            app.Device.Tap("btnPay");
            return app;
        }

        static string Message(AppSession app) => (app.Device.TopDialog as AlertDialog)?.Message;

        static string Choose(AppSession app, string method, string entry = null)
        {
            app.Device.Tap("SelectPaymentMethod");
            string screen = app.Device.Press(method);
            if (entry == null) return screen;
            app.Device.Tap("useCardAccountEndingIn");
            return app.Device.Press(entry);
        }

        static void Other(AppSession app, string amount)
        {
            app.Device.Tap("checkBoxOther");
            app.Device.Type("edPayOtherEditText", amount);
        }

        static JsonObject LastPayment(AppSession app, string user) =>
            J.Arr(app.Store.FindByUsername(user), "Payments").Last().AsObject();

        static decimal AmountDue(AppSession app, string user) => J.D(app.Store.Summary(app.Store.FindByUsername(user)), "AmountDue");

        static void ShowsNetworkError(AppSession app, string screen)
        {
            Assert.DoesNotContain("progress:", screen);
            Assert.DoesNotContain("CRASH", screen);
            Assert.Equal("Network Error, Please try again in a few moments.", Message(app));
        }

        static void FillCard(AppSession app, string number, string description, string zip = "97201")
        {
            app.Device.Type("etAddCardNumber", number);
            app.Device.Type("etCVC", "123");
            app.Device.Tap("tvExpirationDate");
            app.Device.Date("05/01/2035");
            app.Device.Type("etNameOnCard", "John Doe");
            app.Device.Type("etBillingAddressLine1", "12 Harbor Road");
            app.Device.Type("etCity", "Portland");
            app.Device.Tap("tvState");
            app.Device.Item("lvStates", 37);
            app.Device.Type("etZIP", zip);
            app.Device.Type("etCardDescription", description);
        }

        static void FillAccount(AppSession app, string number)
        {
            app.Device.Type("confirmsAddCheckingBankAccountNumber", number);
            app.Device.Type("add_email_address", "First Bank");
            app.Device.Type("AddCheckingNameOnAccount", "John Doe");
            app.Device.Type("add_email_type", "Spare");
            app.Device.Type("AddCheckingBankRoutingNumber", "021000021");
        }

        [Fact]
        public void PaymentScreenShowsAmountsMinimumAndSavedMethodsFromTheService()
        {
            using var app = PayNow("agarcia", "Sunfl0wer$");
            var sum = app.Store.Summary(app.Store.FindByUsername("agarcia"));
            string screen = app.Device.Screen();
            Assert.Contains("tvPayinFull: TextView \"" + HomeHandlers.Money(J.D(sum, "AmountDue")) + "\"", screen);
            Assert.Contains("tvPayMinimum: TextView \"" + HomeHandlers.Money(J.D(sum, "NewMin")) + "\"", screen);
            Assert.Contains("checkBoxFull: CheckBox \"Pay in Full\" [x]", screen);

            Assert.Contains("\"Please select your Payment Method\"", app.Device.Tap("useCardAccountEndingIn"));
            app.Device.Press("OK");
            Choose(app, "Card Payment");
            Assert.Contains("menu: XXXX0005-Amex", app.Device.Tap("useCardAccountEndingIn"));
            app.Device.Press("XXXX0005-Amex");
            screen = Choose(app, "Check Payment");
            Assert.Contains("titleUseCardEnding: TextView \"Use Account Ending In:\"", screen);
            Assert.Contains("useCardAccountEndingIn: TextView \"\"", screen);
            Assert.Contains("menu: XXXX3321-Credit Union", app.Device.Tap("useCardAccountEndingIn"));
        }

        [Fact]
        public void ChecksShowTheirMessagesAndUnderpaymentOffersPlanEnrollment()
        {
            using var app = PayNow("jdoe", "Passw0rd!");
            Assert.DoesNotContain("tvPayMinimum", app.Device.Screen());
            string Pay() { app.Device.Tap("payNowButton"); var m = Message(app); app.Device.Press("OK"); return m; }

            app.Device.Tap("checkBoxOther");
            Assert.Equal("Please input amount to pay", Pay());
            app.Device.Type("edPayOtherEditText", "0");
            Assert.Equal("Amount cannot be less than or equal to Zero", Pay());
            app.Device.Type("edPayOtherEditText", "0.3");
            Assert.Equal("Amount cannot be less than $0.5", Pay());
            app.Device.Type("edPayOtherEditText", "40");
            Assert.Equal("Please select your Payment Method", Pay());
            Choose(app, "Card Payment");
            Assert.Equal("Please select your Card details", Pay());
            Choose(app, "Check Payment");
            Assert.Equal("Please select your Account details", Pay());

            Choose(app, "Card Payment", "XXXX4242-Visa");
            app.Device.Tap("payNowButton");
            var warning = (AlertDialog)app.Device.TopDialog;
            Assert.Equal("Warning", warning.Title);
            Assert.StartsWith("You are paying less than the amount due", warning.Message);
            Assert.Equal(new[] { "Cancel", "Payment Plan Enrollment", "Continue" }, warning.Buttons);
            app.Device.Press("Cancel");
            Assert.Equal("PayNowActivity", app.Top);

            app.Device.Tap("payNowButton");
            app.Device.Press("Payment Plan Enrollment");
            Assert.Equal("PaymentPlanEnrollmentActivity", app.Top);
            Assert.Equal(81.40m, AmountDue(app, "jdoe"));
        }

        [Fact]
        public void SavedCardPaymentIsRecordedLowersTheBalanceAndShowsInHistory()
        {
            using var app = PayNow("jdoe", "Passw0rd!");
            Choose(app, "Card Payment", "XXXX4242-Visa");
            string screen = app.Device.Tap("payNowButton");
            Assert.Equal("PayNowConfirmationActivity", app.Top);
            Assert.Contains("tv_pay_confirm_from: TextView \"Card ending in XXXX4242\"", screen);
            Assert.Contains("tv_pay_confirm_amount: TextView \"$81.40\"", screen);
            Assert.Contains("tv_pay_confirm_date: TextView \"" + Today + "\"", screen);
            Assert.Contains("tv_pay_confirm_due_date: TextView \"12/25/2026\"", screen);

            app.Device.Tap("btn_confirm_payment");
            var paid = LastPayment(app, "jdoe");
            Assert.Equal(("Card Payment", "4242", "Paid", 81.40m), (J.S(paid, "PaymentType"), J.S(paid, "EndingDigit"), J.S(paid, "PaymentStatus"), J.D(paid, "Amount")));
            Assert.Equal(0m, AmountDue(app, "jdoe"));
            Assert.Equal("Thank you for your Payment", app.Device.TopDialog.Title);
            Assert.Contains("Payment Amount: $81.40", Message(app));
            Assert.Contains("Card ending in 4242", Message(app));
            Assert.Contains("Payment Confirmation Number: " + J.S(paid, "PaymentConfirmationNumber"), Message(app));

            screen = app.Device.Press("OK");
            Assert.Equal("LandingActivity", app.Top);
            Assert.Contains("tvTotalAmountDueMain: TextView \"$0.00\"", screen);
            Assert.Contains("tvPaymentReceivedText: TextView \"Payment received on " + Today + ":\"", screen);
            Assert.Contains("tvPaymentReceived: TextView \"($81.40)\"", screen);
            Assert.Contains("0: imageView1: ImageView | tvPaymentHistoryRowTitle: TextView \"" + Today + "\"", app.Device.Item("tabs", 2));
        }

        [Fact]
        public void SavedCheckingPaymentValidatesRoutingThenRecordsIt()
        {
            using var app = PayNow("agarcia", "Sunfl0wer$");
            Choose(app, "Check Payment", "XXXX3321-Credit Union");
            Other(app, "10");
            app.Device.Tap("payNowButton");
            Assert.Equal(new[] { "Cancel", "Continue" }, ((AlertDialog)app.Device.TopDialog).Buttons);
            string screen = app.Device.Press("Continue");
            Assert.Contains("tv_pay_confirm_from: TextView \"Check ending in XXXX3321\"", screen);
            Assert.Contains("tv_pay_confirm_amount: TextView \"$10.00\"", screen);

            app.Device.Tap("btn_confirm_payment");
            var paid = LastPayment(app, "agarcia");
            Assert.Equal(("Check Payment", "3321", 10m), (J.S(paid, "PaymentType"), J.S(paid, "EndingDigit"), J.D(paid, "Amount")));
            Assert.Equal(930m, AmountDue(app, "agarcia"));
            Assert.Contains("Check ending in 3321", Message(app));
            Assert.Contains("Payment Confirmation Number: " + J.S(paid, "PaymentConfirmationNumber"), Message(app));
        }

        [Fact]
        public void NewCardChecksItsFieldsShowsADeclineAndCanBeSavedWhilePaying()
        {
            using var app = PayNow("jdoe", "Passw0rd!");
            app.Device.Tap("EnterNewCardInfor");
            Assert.Equal("PayNowAddCardActivity", app.Top);
            string Next() { app.Device.Tap("btnPayNow"); var m = Message(app); app.Device.Press("OK"); return m; }
            Assert.Equal("Card Number field Cannot be blank", Next());
            FillCard(app, "4111111111111111", "Visa", zip: "9720");
            Assert.Equal("Invalid Zip!", Next());
            app.Device.Type("etZIP", "97201");
            Assert.Equal("Card Description already exists.", Next());

            app.Device.Type("etAddCardNumber", "4111111111111112");
            app.Device.Type("etCardDescription", "Travel");
            Assert.Contains("tv_pay_confirm_from: TextView \"Card ending in 1112\"", app.Device.Tap("btnPayNow"));
            app.Device.Tap("btn_confirm_payment");
            Assert.StartsWith("Card Declined", Message(app));
            app.Device.Press("OK");
            Assert.Equal(81.40m, AmountDue(app, "jdoe"));

            app.Device.Tap("btnPay");
            app.Device.Tap("EnterNewCardInfor");
            FillCard(app, "4111111111111111", "Travel");
            app.Device.Tap("tvExpirationDate");
            string thisMonth = DateTime.Today.Month + "/" + DateTime.Today.Year;
            Assert.Contains("tvExpirationDate: TextView \"" + thisMonth + "\"", app.Device.Date("01/01/2020"));
            app.Device.Tap("tvSaveInfo");
            app.Device.Press("Yes");
            app.Device.Tap("btnPayNow");
            app.Device.Tap("btn_confirm_payment");
            Assert.Contains("Card ending in 1111", Message(app));
            Assert.Equal(("1111", 81.40m), (J.S(LastPayment(app, "jdoe"), "EndingDigit"), J.D(LastPayment(app, "jdoe"), "Amount")));
            Assert.Equal(0m, AmountDue(app, "jdoe"));
            var saved = J.Arr(app.Store.FindByUsername("jdoe"), "PaymentSettings").Last().AsObject();
            Assert.Equal(("Travel", "1111", DateTime.Today.ToString("MM'/'yy")), (J.S(saved, "Description"), J.S(saved, "Last4"), J.S(saved, "ExpirationDate")));
        }

        [Fact]
        public void NewCheckingAccountChecksItsFieldsAndRoutingThenPaysAndSaves()
        {
            using var app = PayNow("jdoe", "Passw0rd!");
            Choose(app, "Check Payment");
            app.Device.Tap("EnterNewCardInfor");
            Assert.Equal("PayNowAddCheckingActivity", app.Top);
            string Next() { app.Device.Tap("email_NextButton"); var m = Message(app); app.Device.Press("OK"); return m; }
            Assert.Equal("Account Number field Cannot be blank", Next());
            app.Device.Type("confirmsAddCheckingBankAccountNumber", "12345678");
            app.Device.Type("add_email_address", "First Bank");
            app.Device.Type("AddCheckingNameOnAccount", "John Doe");
            app.Device.Type("add_email_type", "Checking");
            Assert.Equal("Routing Number field Cannot be blank", Next());
            app.Device.Type("AddCheckingBankRoutingNumber", "12345");
            Assert.Equal("Invalid Routing Number!", Next());
            app.Device.Type("AddCheckingBankRoutingNumber", "123456789");
            Assert.Equal("Account Description already exists.", Next());
            app.Device.Type("add_email_type", "Spare");
            Assert.Equal("Invalid routing number!", Next());

            app.Device.Type("AddCheckingBankRoutingNumber", "021000021");
            app.Device.Tap("add_email_signup_email_saveInfoTextViewBank");
            app.Device.Press("Yes");
            Assert.Contains("tv_pay_confirm_from: TextView \"Check ending in 5678\"", app.Device.Tap("email_NextButton"));
            app.Device.Tap("btn_confirm_payment");
            Assert.Contains("Check ending in 5678", Message(app));
            Assert.Equal(("Check Payment", "5678"), (J.S(LastPayment(app, "jdoe"), "PaymentType"), J.S(LastPayment(app, "jdoe"), "EndingDigit")));
            Assert.Equal(0m, AmountDue(app, "jdoe"));
            var saved = J.Arr(app.Store.FindByUsername("jdoe"), "PaymentSettings").Last().AsObject();
            Assert.Equal(("Spare", "12345678", "021000021"), (J.S(saved, "Description"), J.S(saved, "AccountNumberFull"), J.S(saved, "RoutingNumber")));
        }

        [Fact]
        public void ViewPdfOpensTheReceiptMadeFromThePayment()
        {
            using var app = PayNow("jdoe", "Passw0rd!");
            Choose(app, "Check Payment", "XXXX6789-Checking");
            app.Device.Tap("payNowButton");
            app.Device.Tap("btn_confirm_payment");
            string pdf = app.Document(app.Device.Press("View PDF"));
            Assert.Contains("Confirmation number: " + J.S(LastPayment(app, "jdoe"), "PaymentConfirmationNumber"), pdf);
            Assert.Contains("Amount: $81.40", pdf);
            Assert.Contains("Check Payment ending in 6789", pdf);

            app.Device.Tap("ivAPBack");
            Assert.Equal("LandingActivity", app.Top);
        }

        [Fact]
        public void BackFromConfirmationKeepsTheChoices()
        {
            using var app = PayNow("jdoe", "Passw0rd!");
            Other(app, "40");
            Choose(app, "Card Payment", "XXXX4242-Visa");
            app.Device.Tap("payNowButton");
            app.Device.Press("Continue");
            string screen = app.Device.Tap("ivback");
            Assert.Equal("PayNowActivity", app.Top);
            Assert.Contains("checkBoxOther: CheckBox \"Other Amount\" [x]", screen);
            Assert.Contains("edPayOtherEditText: EditText \"40\"", screen);
            Assert.Contains("SelectPaymentMethod: TextView \"Card Payment\"", screen);
            Assert.Contains("useCardAccountEndingIn: TextView \"XXXX4242-Visa\"", screen);

            app.Device.Tap("payNowButton");
            Assert.Contains("tv_pay_confirm_amount: TextView \"$40.00\"", app.Device.Press("Continue"));
        }

        [Fact]
        public void ReloadOnResumeKeepsTheMinimumAmountThatIsChecked()
        {
            using var app = PayNow("agarcia", "Sunfl0wer$");
            app.Device.Tap("checkBoxMinimum");
            app.Device.Home();
            app.Device.Open();
            app.Device.Type("etPasscodeSign", "2468");
            app.Device.Tap("btnSignPasscode");
            Choose(app, "Card Payment", "XXXX0005-Amex");
            Assert.Contains("tv_pay_confirm_amount: TextView \"$75.00\"", app.Device.Tap("payNowButton"));
        }

        [Fact]
        public void ExpiredSavedCardIsDeclinedAndLeavesTheBalance()
        {
            using var app = PayNow("jdoe", "Passw0rd!");
            Choose(app, "Card Payment", "XXXX4444-OldMC");
            app.Device.Tap("payNowButton");
            app.Device.Tap("btn_confirm_payment");
            Assert.Equal("Your payment has been declined", Message(app));
            Assert.Equal("Declined", J.S(LastPayment(app, "jdoe"), "PaymentStatus"));
            Assert.Equal(81.40m, AmountDue(app, "jdoe"));
            app.Device.Press("OK");
            Assert.Equal("LandingActivity", app.Top);
        }

        [Fact]
        public void AmountThatDoesNotParseIsRefusedAndSavedDescriptionsWithAHyphenOrNoneAreFound()
        {
            using var app = PayNow("jdoe", "Passw0rd!");
            Other(app, "4x");
            Choose(app, "Card Payment", "XXXX4242-Visa");
            foreach (string button in new[] { "payNowButton", "EnterNewCardInfor" })
            {
                Assert.DoesNotContain("CRASH", app.Device.Tap(button));
                Assert.Equal("Amount cannot be less than or equal to Zero", Message(app));
                app.Device.Press("OK");
            }

            app.Device.Tap("backButton");
            lock (app.Store.Sync)
                foreach (var s in J.Arr(app.Store.FindByUsername("jdoe"), "PaymentSettings").Select(n => n.AsObject()))
                    s["Description"] = J.S(s, "Description") == "Visa" ? "Visa-Gold" : null;
            app.Device.Tap("btnPay");
            Choose(app, "Card Payment", "XXXX4242-Visa-Gold");
            Assert.Contains("tv_pay_confirm_from: TextView \"Card ending in XXXX4242\"", app.Device.Tap("payNowButton"));
            app.Device.Tap("ivback");
            Choose(app, "Check Payment", "XXXX6789-");
            Assert.Contains("tv_pay_confirm_from: TextView \"Check ending in XXXX6789\"", app.Device.Tap("payNowButton"));
            app.Device.Tap("ivback");
            app.Device.Tap("EnterNewCardInfor");
            FillAccount(app, "12345678");
            Assert.Contains("tv_pay_confirm_from: TextView \"Check ending in 5678\"", app.Device.Tap("email_NextButton"));
            app.Device.Tap("ivback");
            Choose(app, "Card Payment");
            app.Device.Tap("EnterNewCardInfor");
            FillCard(app, "4111111111111111", "Travel");
            Assert.Contains("tv_pay_confirm_from: TextView \"Card ending in 1111\"", app.Device.Tap("btnPayNow"));
        }

        [Fact]
        public void PayNowLoadOrRoutingCheckThatFailsClosesTheDialogAndShowsTheNetworkError()
        {
            foreach (int status in new[] { 500, 0 })
            {
                using var app = new AppSession();
                app.SignInToLanding("jdoe", "Passw0rd!");
                app.Fail("Payment/PaymentDetails", status);
                ShowsNetworkError(app, app.Device.Tap("btnPay"));
                app.Fail(null);
                app.Device.Press("OK");
                Assert.Equal("LandingActivity", app.Top);
                app.Device.Tap("btnPay");
                Choose(app, "Check Payment", "XXXX6789-Checking");
                app.Fail("Payment/ValidateRoutingNumber", status);
                ShowsNetworkError(app, app.Device.Tap("payNowButton"));
                app.Fail(null);
                app.Device.Press("OK");
                app.Device.Tap("payNowButton");
                app.Fail("Payment/PaymentDetails", status);
                ShowsNetworkError(app, app.Device.Tap("ivback"));
                Assert.Equal("PayNowActivity", app.Top);
                Assert.DoesNotContain("CRASH", app.Device.Press("OK"));
                Assert.Equal("LandingActivity", app.Top);
            }
        }

        [Fact]
        public void NewCardOrAccountNumberThatCannotBeUsedShowsTheFieldAlertAndFailuresTheNetworkError()
        {
            using var app = PayNow("jdoe", "Passw0rd!");
            Choose(app, "Check Payment");
            app.Device.Tap("EnterNewCardInfor");
            foreach (string number in new[] { "12345678901234567890", "1234-5678" })
            {
                FillAccount(app, number);
                Assert.DoesNotContain("CRASH", app.Device.Tap("email_NextButton"));
                Assert.Equal("Invalid Account Number!", Message(app));
                app.Device.Press("OK");
            }
            app.Device.Type("confirmsAddCheckingBankAccountNumber", "12345678");
            foreach (int status in new[] { 500, 0 })
            {
                app.Fail("Payment/ValidateRoutingNumber", status);
                ShowsNetworkError(app, app.Device.Tap("email_NextButton"));
                app.Device.Press("OK");
            }
            app.Fail(null);
            Assert.Contains("tv_pay_confirm_from: TextView \"Check ending in 5678\"", app.Device.Tap("email_NextButton"));

            app.Device.Tap("ivback");
            Choose(app, "Card Payment");
            app.Device.Tap("EnterNewCardInfor");
            FillCard(app, "123", "Travel");
            Assert.DoesNotContain("CRASH", app.Device.Tap("btnPayNow"));
            Assert.Equal("Invalid Card Number!", Message(app));
            app.Device.Press("OK");
            app.Device.Type("etAddCardNumber", "4111111111111112");
            app.Device.Tap("btnPayNow");
            Assert.DoesNotContain("progress:", app.Device.Tap("btn_confirm_payment"));
            Assert.StartsWith("Card Declined", Message(app));
        }

        [Fact]
        public void ConfirmationOrReceiptCallThatFailsClosesTheDialogAndShowsTheNetworkError()
        {
            using var app = new AppSession();
            app.SignInToLanding("jdoe", "Passw0rd!");
            void Saved(string method, string entry)
            {
                app.Device.Tap("btnPay");
                Other(app, "10");
                Choose(app, method, entry);
                app.Device.Tap("payNowButton");
                app.Device.Press("Continue");
            }
            void NewCard()
            {
                app.Device.Tap("btnPay");
                app.Device.Tap("EnterNewCardInfor");
                FillCard(app, "4111111111111111", "Travel");
                app.Device.Tap("btnPayNow");
            }
            var routes = new (Action Open, string Route)[]
            {
                (() => Saved("Check Payment", "XXXX6789-Checking"), "Payment/MakePayment"),
                (() => Saved("Card Payment", "XXXX4242-Visa"), "Payment/MakePaymentThruStripe"),
                (() => Saved("Card Payment", "XXXX4242-Visa"), "Payment/MakePayment"),
                (NewCard, "Payment/StripePayment"),
                (NewCard, "Payment/MakeOnetimePayment"),
            };
            foreach (var (open, route) in routes)
                foreach (int status in new[] { 500, 0, 200 })
                {
                    open();
                    app.Fail(route, status);
                    ShowsNetworkError(app, app.Device.Tap("btn_confirm_payment"));
                    app.Fail(null);
                    app.Device.Press("OK");
                }
            Assert.Equal(81.40m, AmountDue(app, "jdoe"));

            foreach (int status in new[] { 500, 0 })
            {
                Saved("Check Payment", "XXXX6789-Checking");
                app.Device.Tap("btn_confirm_payment");
                app.Fail("Payment/ViewPaymentDetailPDF", status);
                ShowsNetworkError(app, app.Device.Press("View PDF"));
                app.Fail(null);
                app.Device.Press("OK");
            }
            Assert.Equal("LandingActivity", app.Top);
        }
    }
}
