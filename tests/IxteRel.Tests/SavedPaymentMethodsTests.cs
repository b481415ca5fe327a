/*
 * Drives the app's saved-payment screens through an `AppSession` and checks both the text of each
 * screen and the payment settings held in the session's store. The helpers read and edit the
 * user's `PaymentSettings` array in place, so records seeded or removed by a test show up on the
 * next screen that lists them. `OpenSavedPayments` must run first, since every test starts from
 * the Saved Payment Information screen. `TapAndAck`, `Rebind` and `FailEach` wrap common tap
 * sequences: tap and dismiss an alert, re-bind a recycled list row, and fail one service route per
 * button. Ids 7001 and 7002 are the seeded cards (Visa, default; OldMC), and 7003 is the default
 * checking account.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using SimplicityApi;
using Xunit;

namespace IxteRel.Tests
{
    /// <summary>My Profile → Saved Payment Information: saved cards and checking accounts.</summary>
    public class SavedPaymentMethodsTests
    {
        /// <summary>Signs in, sets the PIN and opens My Profile → Saved Payment Information.</summary>
        static AppSession OpenSavedPayments(string user = "jdoe", string password = "Passw0rd!")
        {
            // Signing in also sets the PIN, so the app is already past sign-in when the profile
            // item is tapped.
            var app = new AppSession().SignInToProfile(user, password);
            app.Device.Tap("txtSavedPayment");
            Assert.Equal("PaymentInfoActivity", app.Top);
            return app;
        }

        /// <summary>
        /// Tests add to and remove from this array directly, and the screens opened afterwards
        /// reflect those edits.
        /// </summary>
        static JsonArray Settings(AppSession app, string user = "jdoe") => (JsonArray)app.Store.FindByUsername(user)["PaymentSettings"];

        /// <summary>
        /// Gives null when no setting has the id, which the tests use with `Assert.Null` to confirm
        /// a delete.
        /// </summary>
        static JsonObject Setting(AppSession app, long rid) =>
            Settings(app).Select(s => s.AsObject()).FirstOrDefault(s => J.L(s, "InsuredPaymentSettingRID") == rid);

        /// <summary>Adds a copy of a seeded setting under a new id and description, with the given automatic-payment flag.</summary>
        internal static void SeedCopy(AppSession app, long fromRid, long rid, string description, string automate)
        {
            // The deep clone lets the copy's fields change without touching the seeded source
            // record.
            var copy = Setting(app, fromRid).DeepClone().AsObject();
            copy["InsuredPaymentSettingRID"] = rid;
            copy["Description"] = description;
            // Clearing the flag keeps the source's default record as the only default.
            copy["DefaultCard"] = false;
            copy["Automate"] = automate;
            copy["CardFingerPrintID"] = "fp_seeded" + rid;
            Settings(app).Add(copy);
        }

        /// <summary>Taps and returns the screen with the alert, then closes the alert with OK.</summary>
        static string TapAndAck(AppSession app, string id)
        {
            // The returned screen text still holds the alert; pressing OK afterwards leaves no
            // dialog in the way of the next step.
            string screen = app.Device.Tap(id);
            app.Device.Press("OK");
            return screen;
        }

        /// <summary>Opens the group, another, then the group again, so its detail row is a recycled row bound a third time.</summary>
        static void Rebind(AppSession app, string list, int group, int other)
        {
            // For example, `Rebind(app, "cardExpListView", 1, 0)` opens OldMC, then Visa, then
            // OldMC again, leaving OldMC's buttons as the ones on screen.
            app.Device.Item(list, group);
            app.Device.Item(list, other);
            app.Device.Item(list, group);
        }

        /// <summary>Taps each button while the service answers its route with 500: the progress dialog closes and the network error shows.</summary>
        static void FailEach(AppSession app, params (string Route, string Button)[] actions)
        {
            // Each route is failed just before its own button's tap, so only that tap's service
            // call gets the 500.
            foreach (var (route, button) in actions)
            {
                app.Fail(route);
                AppSession.AssertNetworkError(TapAndAck(app, button));
            }
            // After the loop the failure setup is cleared; the callers' later taps expect success.
            app.Fail(null);
        }

        [Fact]
        public void CardListShowsEachCardsDetailsAndTheNoRecordLabelWhenThereAreNone()
        {
            using var app = OpenSavedPayments();
            string list = app.Device.Tap("txtCardInfo");
            Assert.Equal("CardListActivity", app.Top);
            // The default card's row carries `defaultTick` and the other card carries
            // `badgeImage`.
            Assert.Contains("BankName: TextView \"Visa\" | defaultTick: ImageView", list);
            Assert.Contains("BankName: TextView \"OldMC\" | badgeImage: ImageView", list);

            string visa = app.Device.Item("cardExpListView", 0);
            Assert.Contains("maskedAccntNum: TextView \"XXXX4242\" | TextView \"Expiration Date:\" | expDate: TextView \"08/28\"", visa);
            Assert.Contains("addr1: TextView \"12 Harbor Road\"", visa);

            app.Device.Tap("tvCardCancel");
            // `ToList` copies the matches first, so removing cards does not change the array while
            // it is being enumerated.
            foreach (var card in Settings(app).Where(s => J.S(s.AsObject(), "PaymentMethod") == "Card Payment").ToList()) Settings(app).Remove(card);
            // Only card records are removed; the checking account stays in the store, yet the card
            // list shows its no-record label.
            Assert.Contains("tvCardNoRecord: TextView \"No cards saved.\"", app.Device.Tap("txtCardInfo"));
        }

        [Fact]
        public void SetDefaultCardRefusesTheDefaultOneAndMovesTheMarkToAnother()
        {
            using var app = OpenSavedPayments();
            app.Device.Tap("txtCardInfo");
            app.Device.Item("cardExpListView", 0);
            // Index 0 is Visa (7001), the default, so the set-default request is refused.
            Assert.Contains("\"This card is already default\"", TapAndAck(app, "btnMark"));

            app.Device.Item("cardExpListView", 1);
            Assert.Contains("\"Success !\" \"Data Updated !\"", TapAndAck(app, "btnMark"));
            // A successful update closes the card list and goes back to Saved Payment Information.
            Assert.Equal("PaymentInfoActivity", app.Top);
            Assert.True(J.True(Setting(app, 7002), "DefaultCard"));
            Assert.False(J.True(Setting(app, 7001), "DefaultCard"));

            // Reopening the list rebuilds it from the store, so the tick now sits on OldMC.
            string list = app.Device.Tap("txtCardInfo");
            Assert.Contains("BankName: TextView \"OldMC\" | defaultTick: ImageView", list);
            Assert.Contains("BankName: TextView \"Visa\" | badgeImage: ImageView", list);
        }

        [Fact]
        public void DeleteCardRefusesDefaultAndAutomaticPaymentCardsAndRemovesAnother()
        {
            using var app = OpenSavedPayments();
            // The copy of OldMC becomes the third card, at index 2, with automatic payment on.
            SeedCopy(app, 7002, 7050, "Work", "True");
            app.Device.Tap("txtCardInfo");

            app.Device.Item("cardExpListView", 0);
            Assert.Contains("\"Sorry !\" \"Please set other card as default and proceed with delete.\"", TapAndAck(app, "btnDelete"));
            app.Device.Item("cardExpListView", 2);
            Assert.Contains("\"Error !\" \"Cannot delete a Payment method which is enrolled for Automatic Payment.\"", TapAndAck(app, "btnDelete"));
            // Four records means three seeded plus the copy, so neither refused delete removed
            // anything.
            Assert.Equal(4, Settings(app).Count);

            // OldMC is neither default nor automatic, so this delete is expected to succeed.
            app.Device.Item("cardExpListView", 1);
            Assert.Contains("\"Data Updated !\"", TapAndAck(app, "btnDelete"));
            Assert.Null(Setting(app, 7002));
            Assert.DoesNotContain("OldMC", app.Device.Tap("txtCardInfo"));
        }

        [Fact]
        public void AddCardChecksEachFieldThenStoresTheCardThroughTheGateway()
        {
            using var app = OpenSavedPayments();
            app.Device.Tap("txtCardInfo");
            app.Device.Tap("tvAddCard");
            Assert.Contains("tvUserInfo: TextView \"Add Card\"", app.Device.Screen());

            (string field, string value, string message)[] steps =
            {
                ("etCardNumber", "4111111111111112", "Card number field cannot be blank"),
                ("etAddCardCVC", "123", "CVC field cannot be blank"),
                (null, null, " Expiration date field cannot be blank"),
                ("etNameOnCard", "John Doe", "Name on card field cannot be blank"),
                ("etBillingAddressLine1", "1 Main St", "BillingAddressLine1 field cannot be blank"),
                ("etCity", "Portland", "City field cannot be blank"),
                (null, null, "State field cannot be blank"),
                ("etZip", "9720", "ZIP field cannot be blank"),
                ("etCardDescription", "visa", "Card description field cannot be blank"),
            };
            // Each save reports only the first blank field and the step then fills it, so the
            // messages come out in form order. The exact strings, including the leading space
            // before "Expiration", must match.
            foreach (var (field, value, message) in steps)
            {
                Assert.Contains("\"Error\" \"" + message + "\"", TapAndAck(app, "btnSave"));
                if (field != null) app.Device.Type(field, value);
                else if (message.Contains("Expiration"))
                {
                    app.Device.Tap("etExpirationDate");
                    // Picking 05/15/2028 shows as month/year with no leading zero: "5/2028".
                    Assert.Contains("etExpirationDate: EditText \"5/2028\"", app.Device.Date("05/15/2028"));
                }
                else
                {
                    app.Device.Tap("etState");
                    // Row 4 of the states list gives "CA".
                    Assert.Contains("etState: TextView \"CA\"", app.Device.Item("lvStates", 4));
                }
            }
            app.Device.Tap("etIsHSA");
            app.Device.Press("Yes");

            // The four-digit ZIP "9720" passed the blank check but fails the format check.
            Assert.Contains("\"Error!\" \"Invalid ZIP!\"", TapAndAck(app, "btnSave"));
            app.Device.Type("etZip", "97201");
            // "visa" clashes with the existing "Visa" description despite the different case.
            Assert.Contains("\"Error!\" \"Card description already exists.\"", TapAndAck(app, "btnSave"));
            app.Device.Type("etCardDescription", "MC2");
            Assert.Contains("\"Card Declined: the card number is not valid.\"", TapAndAck(app, "btnSave"));
            app.Device.Type("etCardNumber", "5555555555554444");
            // This number is expected to match a card already stored.
            Assert.Contains("\"Error !\" \"This card number already exists\"", TapAndAck(app, "btnSave"));
            app.Device.Type("etCardNumber", "4000056655665556");
            Assert.Contains("\"Success !\" \"Card information is successfully saved.\"", TapAndAck(app, "btnSave"));

            Assert.Equal("CardListActivity", app.Top);
            // The new card is listed third, and its expiry is kept as two-digit month and year:
            // "05/28".
            Assert.Contains("maskedAccntNum: TextView \"XXXX5556\" | TextView \"Expiration Date:\" | expDate: TextView \"05/28\"", app.Device.Item("cardExpListView", 2));
            var stored = Settings(app).Select(s => s.AsObject()).Single(s => J.S(s, "Description") == "MC2");
            // `IsHSA` is "True" from the Yes answer, and the new card does not become default.
            Assert.Equal(("5556", "CA", "True", false), (J.S(stored, "Last4"), J.S(stored, "State"), J.S(stored, "IsHSA"), J.True(stored, "DefaultCard")));
            // Only the last four digits are expected in the record, never the full card number.
            Assert.DoesNotContain("4000056655665556", stored.ToJsonString());
        }

        [Fact]
        public void EditCardFillsTheFieldsAndStoresTheChangeKeepingTheExpiry()
        {
            using var app = OpenSavedPayments();
            app.Device.Tap("txtCardInfo");
            app.Device.Item("cardExpListView", 0);
            string form = app.Device.Tap("btnEdit");
            Assert.Contains("tvUserInfo: TextView \"Edit Card\"", form);
            // The stored "08/28" is shown in the picker's month/year form as "8/2028".
            Assert.Contains("etExpirationDate: EditText \"8/2028\"", form);
            Assert.Contains("etCity: EditText \"Portland\"", form);
            Assert.Contains("etCardDescription: EditText \"Visa\"", form);
            Assert.Contains("btnSave: Button \"Update Card\"", form);

            app.Device.Type("etCardNumber", "4242424242424242");
            app.Device.Type("etAddCardCVC", "321");
            app.Device.Type("etCity", "Salem");
            Assert.Contains("\"Success !\" \"Card information is successfully updated.\"", TapAndAck(app, "btnSave"));

            var visa = Setting(app, 7001);
            // The expiry stays "08/28" although the picker was never used, and the count stays at
            // 3, so the record was updated in place rather than added.
            Assert.Equal(("Salem", "08/28", "Visa", 3), (J.S(visa, "City"), J.S(visa, "ExpirationDate"), J.S(visa, "Description"), Settings(app).Count));
        }

        [Fact]
        public void CardRowButtonsActOnceAfterRebindsAndReportAFailedStatus()
        {
            using var app = OpenSavedPayments();
            app.Device.Tap("txtCardInfo");
            // OldMC's detail row is bound three times before Edit is tapped, and the form must
            // still show OldMC.
            Rebind(app, "cardExpListView", 1, 0);
            Assert.Contains("etCardDescription: EditText \"OldMC\"", app.Device.Tap("btnEdit"));
            app.Device.Type("etCardNumber", "5555555555554444");
            app.Device.Type("etAddCardCVC", "321");
            app.Device.Tap("etExpirationDate");
            // A past month picked is shown and sent as this month.
            Assert.Contains("etExpirationDate: EditText \"" + DateTime.Today.Month + "/" + DateTime.Today.Year + "\"", app.Device.Date("01/01/2020"));
            Assert.Contains("\"Card information is successfully updated.\"", TapAndAck(app, "btnSave"));
            // The stored expiry is the current month in MM/yy, matching the clamped picker value.
            Assert.Equal(("CardListActivity", DateTime.Today.ToString("MM'/'yy")), (app.Top, J.S(Setting(app, 7002), "ExpirationDate")));

            Rebind(app, "cardExpListView", 1, 0);
            // Each button is failed once; a row bound several times must send one request per tap,
            // so a single 500 is enough to produce the error.
            FailEach(app, ("MemberAccountSettings/UpdateDefaultCard", "btnMark"), ("MemberAccountSettings/MemberDeleteCard", "btnDelete"));
            // With the failures cleared, one delete tap removes OldMC.
            Assert.Contains("\"Success !\" \"Data Updated !\"", TapAndAck(app, "btnDelete"));
            Assert.Null(Setting(app, 7002));
        }

        [Fact]
        public void CheckingListShowsAccountsAndSetsDefaultAndDeletesWithTheAdaptersMessages()
        {
            using var app = OpenSavedPayments();
            // The copy of 7003 is the second account, "Payroll", with automatic payment on.
            SeedCopy(app, 7003, 7060, "Payroll", "True");
            // The row title is the record's description, and the default account shows
            // `imgDefaultCard`.
            Assert.Contains("tvPaymentMethodRowTitle: TextView \"Checking\" | imgDefaultCard: ImageView", app.Device.Tap("txtCheckInfo"));
            string row = app.Device.Item("expandCheckingListView", 0);
            Assert.Contains("tvAccountNickName: TextView \"Harbor Savings\" | TextView \"Name on Account:\" | tvNameOnAccount: TextView \"John Doe\" | TextView \"Routing Number:\" | tvRoutingNumber: TextView \"0015\" | TextView \"Account Number:\" | tvAccountNumber: TextView \"XXXX6789\"", row);
            // Row 0 is the default account 7003, so both set-default and delete are refused.
            Assert.Contains("\"This Check is already default\"", TapAndAck(app, "setDefault"));
            Assert.Contains("\"Sorry !\" \"Please set other account as default and proceed with delete.\"", TapAndAck(app, "Delete"));

            // Opening the second account closes the first: one detail row on the screen.
            string second = app.Device.Item("expandCheckingListView", 1);
            Assert.DoesNotContain("  0.0:", second);
            // Payroll may become default but may not be deleted while enrolled in automatic
            // payment.
            Assert.Contains("\"Error !\" \"Cannot delete a Payment method which is enrolled for Automatic Payment.\"", TapAndAck(app, "Delete"));
            Assert.Contains("\"Data Updated !\"", TapAndAck(app, "setDefault"));
            Assert.True(J.True(Setting(app, 7060), "DefaultCard"));
            Assert.False(J.True(Setting(app, 7003), "DefaultCard"));

            // After the default moved to Payroll, account 7003 in row 0 is no longer default and
            // can be deleted.
            app.Device.Tap("txtCheckInfo");
            app.Device.Item("expandCheckingListView", 0);
            Assert.Contains("\"Data Updated !\"", TapAndAck(app, "Delete"));
            Assert.Null(Setting(app, 7003));
            Assert.DoesNotContain("\"Checking\"", app.Device.Tap("txtCheckInfo"));
        }

        [Fact]
        public void CheckingRowButtonsActOnceAfterRebindsAndTheListEmptiedWhileAwayShowsNoRows()
        {
            using var app = OpenSavedPayments();
            // This copy has automatic payment off, so it can be deleted.
            SeedCopy(app, 7003, 7060, "Payroll", "False");
            app.Device.Tap("txtCheckInfo");
            // Opens Payroll (row 1), then row 0, then Payroll again, so the buttons act on Payroll
            // through a row bound three times.
            Rebind(app, "expandCheckingListView", 1, 0);
            FailEach(app, ("MemberAccountSettings/UpdateDefaultCard", "setDefault"), ("MemberAccountSettings/MemberDeleteCard", "Delete"));
            Assert.Contains("\"Success !\" \"Data Updated !\"", TapAndAck(app, "Delete"));
            Assert.Null(Setting(app, 7060));

            // The last account is removed elsewhere while the add screen is open.
            app.Device.Tap("txtCheckInfo");
            app.Device.Tap("txtAddCheck");
            // Removing the record from the store stands in for a delete made elsewhere while the
            // add screen is open.
            Settings(app).Remove(Setting(app, 7003));
            // Cancelling returns to the list, which is rebuilt from the store and now holds no
            // accounts.
            string list = app.Device.Tap("txtCheckCancel");
            Assert.Contains("tvCheckNoRecord: TextView \"No checking accounts saved.\"", list);
            Assert.DoesNotContain("\"Checking\"", list);
        }

        [Fact]
        public void AddCheckingRefusesAnAccountNumberThatIsNotANumberAndReportsAFailedStatus()
        {
            using var app = OpenSavedPayments();
            app.Device.Tap("txtCheckInfo");
            app.Device.Tap("txtAddCheck");
            // The account number mixes letters and digits; the save must show an alert, and the
            // screen must carry no CRASH marker.
            app.Device.Type("AddCheckingBankAccountNumber", "12AB5678");
            app.Device.Type("AddCheckingBankName", "First Bank");
            app.Device.Type("AddCheckingNameOnAccount", "John Doe");
            app.Device.Type("AddCheckingDescription", "Payroll");
            app.Device.Type("AddCheckingBankRoutingNumber", "021000021");
            string screen = TapAndAck(app, "AddCheckingSaveButton");
            Assert.Contains("\"Error!\" \"Invalid Account Number!\"", screen);
            Assert.DoesNotContain("CRASH", screen);

            app.Device.Type("AddCheckingBankAccountNumber", "12345678");
            // First the routing-number check fails, then the save call itself fails; both times
            // the user stays on the form.
            FailEach(app, ("Payment/ValidateRoutingNumber", "AddCheckingSaveButton"), ("MemberAccountSettings/MemberNewCard", "AddCheckingSaveButton"));
            // The failures leave the user on the add screen with the three seeded records
            // unchanged.
            Assert.Equal(("AddChecking", 3), (app.Top, Settings(app).Count));
        }

        [Fact]
        public void AddCheckingChecksEachFieldAndTheRoutingNumberThenStoresTheAccount()
        {
            using var app = OpenSavedPayments();
            app.Device.Tap("txtCheckInfo");
            app.Device.Tap("txtAddCheck");

            (string field, string value, string message)[] steps =
            {
                ("AddCheckingBankAccountNumber", "12", "Account Number field Cannot be blank"),
                ("AddCheckingBankName", "First Bank", "Bank Name field Cannot be blank"),
                ("AddCheckingNameOnAccount", "John Doe", " Name on Account field Cannot be blank"),
                ("AddCheckingDescription", "checking", "Description field Cannot be blank"),
                ("AddCheckingBankRoutingNumber", "02100002", "Routing Number field Cannot be blank"),
            };
            // Each save reports the first blank field, which is then filled; the messages must
            // match exactly, including the capital "Cannot" and the leading space.
            foreach (var (field, value, message) in steps)
            {
                Assert.Contains("\"Error\" \"" + message + "\"", TapAndAck(app, "AddCheckingSaveButton"));
                app.Device.Type(field, value);
            }
            // The routing number "02100002" has only eight digits, so the local check rejects it.
            Assert.Contains("\"Error!\" \"Invalid Routing Number!\"", TapAndAck(app, "AddCheckingSaveButton"));
            app.Device.Type("AddCheckingBankRoutingNumber", "123456789");
            // The routing number now passes the local check, and "12" is rejected as an account
            // number.
            Assert.Contains("\"Error!\" \"Invalid Account Number!\"", TapAndAck(app, "AddCheckingSaveButton"));
            app.Device.Type("AddCheckingBankAccountNumber", "987654321");
            // "checking" clashes with the seeded account described as "Checking".
            Assert.Contains("\"Error!\" \"Account Description already exists.\"", TapAndAck(app, "AddCheckingSaveButton"));
            app.Device.Type("AddCheckingDescription", "Savings");
            // "123456789" passes the local format check, but the service rejects it; this message
            // uses the "Error !" title and a lowercase "routing".
            Assert.Contains("\"Error !\" \"Invalid routing number!\"", TapAndAck(app, "AddCheckingSaveButton"));
            // None of the refused saves stored anything.
            Assert.Equal(3, Settings(app).Count);

            app.Device.Type("AddCheckingBankRoutingNumber", "021000021");
            Assert.Contains("\"Success !\" \"Checking information is successfully saved.\"", TapAndAck(app, "AddCheckingSaveButton"));
            Assert.Equal("CheckListActivity", app.Top);
            // The new row's title is its description, "Savings".
            Assert.Contains("tvPaymentMethodRowTitle: TextView \"Savings\"", app.Device.Screen());
            var stored = Settings(app).Select(s => s.AsObject()).Single(s => J.S(s, "Description") == "Savings");
            // The store keeps the full routing and account numbers, and the new account is not
            // default.
            Assert.Equal(("021000021", "987654321", "First Bank", false), (J.S(stored, "RoutingNumber"), J.S(stored, "AccountNumberFull"), J.S(stored, "BankName"), J.True(stored, "DefaultCard")));
        }
    }
}
