// Stand-in for the Simplicity web service: saved cards and checking accounts, pay now, automatic payments and the payment plan.
using System.Text.Json.Nodes;

namespace SimplicityApi;

public static class PaymentHandlers
{
    public static void Map(Dictionary<string, (bool Public, Handler Run)> r)
    {
        r["Payment/PaymentDetails"] = (false, Methods);
        r["MemberAccountSettings/CardInformationList"] = (false, Methods);
        r["Payment/MemberNewCardStripeDetails"] = (false, CheckNewCard);
        r["MemberAccountSettings/MemberNewCard"] = (false, MemberNewCard);
        r["MemberAccountSettings/MemberDeleteCard"] = (false, MemberDeleteCard);
        r["MemberAccountSettings/UpdateDefaultCard"] = (false, UpdateDefaultCard);
        r["Payment/ValidateRoutingNumber"] = (false, ValidateRoutingNumber);
        r["Payment/MakePaymentThruStripe"] = (false, ChargeSavedCard);
        r["Payment/StripePayment"] = (false, ChargeNewCard);
        r["Payment/MakeOnetimePayment"] = (false, RecordPayment);
        r["Payment/MakePayment"] = (false, RecordPayment);
        r["Payment/ViewPaymentDetailPDF"] = (false, Receipt);
        // Paths from the app's ServiceReferenceURL constants.
        r["MemberAccountSettings/UpdateAutomaticPaymentSettings"] = (false, UpdateAutomaticPaymentSettings);
        r["MemberAccountSettings/AutomaticPaymentTermsConditions"] = (false, c => J.Flat(("SuccessAutomaticTerms", AutomaticTerms)));
    }

    const string Card = "Card Payment", Check = "Check Payment";

    static IEnumerable<JsonObject> Settings(JsonObject m) => J.Arr(m, "PaymentSettings").Select(x => x.AsObject());

    static JsonObject Setting(JsonObject m, string rid) =>
        long.TryParse(rid?.Trim(), out var r) && r != 0 ? Settings(m).FirstOrDefault(s => J.L(s, "InsuredPaymentSettingRID") == r) : null;

    static string Mask(string last4) => "XXXX" + last4;

    // ---- lists ----
    static JsonObject CardRow(JsonObject m, JsonObject s) => new()
    {
        ["Address1"] = J.S(s, "Address1"), ["Address2"] = J.S(s, "Address2"), ["Address3"] = J.S(s, "Address3"),
        ["CVC"] = null, ["City"] = J.S(s, "City"), ["ExpirationDate"] = J.S(s, "ExpirationDate"), ["Name"] = J.S(s, "Name"),
        ["State"] = J.S(s, "State"), ["ZIP"] = J.S(s, "ZIP"), ["cardNumber"] = Mask(J.S(s, "Last4")),
        ["InsuredRID"] = J.I(m, "InsuredRid"), ["Description"] = J.S(s, "Description"), ["DefaultCard"] = J.True(s, "DefaultCard"),
        ["PaymentMethod"] = Card, ["Automate"] = J.S(s, "Automate") == "True" ? "True" : "False", ["PayFull"] = J.S(m, "PayFull"),
        ["Amount"] = J.S(s, "Amount") ?? "False", ["PaymentType"] = Card,
        ["InsuredPaymentSettingRID"] = J.L(s, "InsuredPaymentSettingRID"), ["SecuredReferenceID"] = J.L(s, "SecuredReferenceID"),
        ["BankName"] = null, ["RoutingNumber"] = null, ["ModifiedDate"] = J.S(s, "ModifiedDate"),
        ["CardFingerPrintID"] = J.S(s, "CardFingerPrintID"), ["CardCustomerID"] = J.S(s, "CardCustomerID"),
        ["AccountNumberFull"] = null, ["IsHSA"] = J.S(s, "IsHSA") == "True" ? "True" : "False",
    };

    static JsonObject CheckRow(JsonObject m, JsonObject s) => new()
    {
        ["AccountNumber"] = Mask(MemberStore.Last4(s)), ["BankName"] = J.S(s, "BankName"), ["InsuredRid"] = J.S(m, "InsuredRid"),
        ["NameOnAccount"] = J.S(s, "NameOnAccount"), ["RoutingNumber"] = J.S(s, "RoutingNumber"), ["Description"] = J.S(s, "Description"),
        ["DefaultCard"] = J.True(s, "DefaultCard"), ["PaymentMethod"] = Check, ["Automate"] = J.S(s, "Automate") == "True" ? "True" : "False",
        ["PayFull"] = J.S(m, "PayFull"), ["Amount"] = J.S(s, "Amount") ?? "False", ["PaymentType"] = Check,
        ["InsuredPaymentSettingRID"] = J.L(s, "InsuredPaymentSettingRID"), ["SecuredReferenceID"] = J.L(s, "SecuredReferenceID"),
        ["Address1"] = J.S(m, "Addressline1"), ["Address2"] = J.S(m, "Addressline2"), ["Address3"] = "", ["City"] = J.S(m, "City"),
        ["State"] = J.S(m, "State"), ["Zip"] = J.S(m, "Zip"), ["ExpirationDate"] = "", ["emailAddress"] = J.S(m, "emailaddress"),
        ["FirstName"] = J.S(m, "FirstName"), ["ModifiedBy"] = J.S(s, "ModifiedBy"), ["ModifiedDate"] = J.S(s, "ModifiedDate"),
        ["CardFingerPrintID"] = null, ["CardCustomerID"] = null, ["AccountNumberFull"] = null,
    };

    /// <summary>PaymentDetails and CardInformationList: the saved methods plus the amounts of the current summary.</summary>
    static JsonNode Methods(Call c)
    {
        var m = c.Member;
        var sum = c.Store.Summary(m);
        var cards = new JsonArray(); var checks = new JsonArray();
        foreach (var s in Settings(m)) (J.S(s, "PaymentMethod") == Card ? cards : checks).Add(J.S(s, "PaymentMethod") == Card ? CardRow(m, s) : CheckRow(m, s));
        return new JsonObject
        {
            ["creditCard"] = cards,
            ["echeck"] = checks,
            ["PaymentAmount"] = J.Str(J.D(sum, "AmountDue")),
            ["PayMinimum"] = J.Str(J.D(sum, "NewMin")),
            ["DueDate"] = J.S(sum, "DueDate"),
            ["CurrentStatementBalance"] = J.Str(J.D(sum, "AmountDue")),
        };
    }

    // ---- card checks (the gateway's part) ----
    /// <summary>Reads the ten encrypted card fields; null when they are not encrypted with one of the passphrases.</summary>
    static Dictionary<string, string> CardFields(Call c, params string[] passphrases)
    {
        var d = new Dictionary<string, string>();
        foreach (var k in new[] { "BillingAddress1", "BillingAddress2", "BillingCity", "BillingState", "BillingZip", "CVC", "CardNumber", "ExpirationDate", "NameOnCard", "Description" })
        {
            var v = c.S(k);
            var p = Crypto.Decrypt(v, passphrases);
            if (p == null) return null;
            d[k] = p.Trim();
        }
        d["CardNumber"] = new string(d["CardNumber"].Where(char.IsDigit).ToArray());
        return d;
    }

    /// <summary>"M/yyyy" (or "MM/yy") → "MM/yy"; null when not a date or in the past.</summary>
    static string Expiry(string text)
    {
        var parts = (text ?? "").Split('/');
        if (parts.Length != 2 || !int.TryParse(parts[0], out var mo) || !int.TryParse(parts[1], out var yr) || mo < 1 || mo > 12) return null;
        if (yr < 100) yr += 2000;
        var lastDay = new DateTime(yr, mo, 1).AddMonths(1);
        return lastDay <= DateTime.Today ? null : $"{mo:D2}/{yr % 100:D2}";
    }

    static bool Expired(JsonObject setting) => Expiry(J.S(setting, "ExpirationDate")) == null;

    /// <summary>The problem with a card, or null when it can be used.</summary>
    static string CardProblem(Dictionary<string, string> f)
    {
        if (f == null) return "Unable to read the card details.";
        if (!Crypto.Luhn(f["CardNumber"])) return "Card Declined: the card number is not valid.";
        if (Expiry(f["ExpirationDate"]) == null) return "Card Declined: the card has expired.";
        if (f["CVC"].Length < 3 || f["CVC"].Length > 4 || !f["CVC"].All(char.IsDigit)) return "Card Declined: the security code is not valid.";
        if (f["Description"].Contains('-')) return "The description may not contain '-'.";
        return null;
    }

    static bool DescriptionTaken(JsonObject m, string description, long except) =>
        Settings(m).Any(s => J.L(s, "InsuredPaymentSettingRID") != except && string.Equals(J.S(s, "Description"), description?.Trim(), StringComparison.OrdinalIgnoreCase));

    static JsonObject PendingCard(Call c, Dictionary<string, string> f)
    {
        var fp = Crypto.Fingerprint(f["CardNumber"]);
        var editing = Setting(c.Member, c.S("InsuredPaymentSettingRID"));
        var pending = new JsonObject
        {
            ["InsuredRid"] = c.Rid, ["Last4"] = f["CardNumber"][^4..], ["ExpirationDate"] = Expiry(f["ExpirationDate"]), ["Name"] = f["NameOnCard"],
            ["Address1"] = f["BillingAddress1"], ["Address2"] = f["BillingAddress2"], ["Address3"] = "", ["City"] = f["BillingCity"],
            ["State"] = (f["BillingState"].Length > 2 ? f["BillingState"][..2] : f["BillingState"]).ToUpperInvariant(), ["ZIP"] = f["BillingZip"],
            ["Description"] = f["Description"], ["IsHSA"] = J.True(c.Body, "IsHSA") ? "True" : "False",
            ["CardCustomerID"] = editing != null ? J.S(editing, "CardCustomerID") : "cus_" + Crypto.RandomToken(9),
            ["CardFingerPrintID"] = fp,
        };
        c.Store.PendingCards[fp] = pending;
        return pending;
    }

    /// <summary>Add or edit a saved card, gateway step: check the card and hand back a record ready to store (MemberNewCard).</summary>
    static JsonNode CheckNewCard(Call c)
    {
        var f = CardFields(c, Crypto.AddNewCard, Crypto.PasswordsAndPayNowCard);
        var editing = Setting(c.Member, c.S("InsuredPaymentSettingRID"));
        var problem = CardProblem(f);
        if (problem == null && DescriptionTaken(c.Member, f["Description"], editing == null ? 0 : J.L(editing, "InsuredPaymentSettingRID")))
            problem = "This description is already used by another saved payment method.";
        if (problem != null) return J.Flat(("errorBrief", problem), ("Success", "False"));
        var p = PendingCard(c, f);
        return J.Flat(("errorBrief", "Success"), ("Success", "True"),
            ("CardNumber", Mask(J.S(p, "Last4"))), ("ExpirationDate", J.S(p, "ExpirationDate")), ("NameOnCard", J.S(p, "Name")),
            ("BillingAddress1", J.S(p, "Address1")), ("BillingAddress2", J.S(p, "Address2")), ("BillingCity", J.S(p, "City")),
            ("BillingState", J.S(p, "State")), ("BillingZip", J.S(p, "ZIP")), ("Description", J.S(p, "Description")), ("CVC", null),
            ("IsHSA", J.S(p, "IsHSA")), ("InsuredRID", c.Rid), ("InsuredPaymentSettingRID", editing == null ? null : J.S(editing, "InsuredPaymentSettingRID")),
            ("CardCustomerID", J.S(p, "CardCustomerID")), ("CardFingerPrintID", J.S(p, "CardFingerPrintID")),
            ("PaymentMethod", Card), ("SavedMode", "True"), ("IsActive", "True"),
            ("FirstName", c.S("FirstName")), ("LastName", c.S("LastName")), ("emailAddress", c.S("emailAddress")), ("ModifiedBy", c.S("ModifiedBy")));
    }

    static JsonObject NewSetting(Call c, string method, string description, string isHsa)
    {
        var s = new JsonObject
        {
            ["InsuredPaymentSettingRID"] = c.Store.NextSettingRid(),
            ["SecuredReferenceID"] = c.Store.NextSettingRid() + 2000,
            ["PaymentMethod"] = method,
            ["Description"] = description,
            ["DefaultCard"] = !Settings(c.Member).Any(x => J.S(x, "PaymentMethod") == method),
            ["Automate"] = "False",
            ["IsHSA"] = isHsa == "True" ? "True" : "False",
            ["ModifiedDate"] = MemberStore.Today,
            ["ModifiedBy"] = J.S(c.Member, "userName"),
        };
        J.ArrayOf(c.Member, "PaymentSettings").Add(s);
        return s;
    }

    /// <summary>Store a saved card (from a checked pending card) or a checking account; returns the failure code or null.</summary>
    static string StoreCard(Call c, JsonObject pending, long editRid)
    {
        var fp = J.S(pending, "CardFingerPrintID");
        if (Settings(c.Member).Any(s => J.L(s, "InsuredPaymentSettingRID") != editRid && J.S(s, "CardFingerPrintID") == fp)) return "Duplicate";
        if (DescriptionTaken(c.Member, J.S(pending, "Description"), editRid)) return "Duplicate";
        var s = editRid != 0 ? Setting(c.Member, editRid.ToString()) : NewSetting(c, Card, J.S(pending, "Description"), J.S(pending, "IsHSA"));
        foreach (var k in new[] { "Last4", "ExpirationDate", "Name", "Address1", "Address2", "Address3", "City", "State", "ZIP", "Description", "IsHSA", "CardCustomerID", "CardFingerPrintID" })
            s[k] = J.S(pending, k);
        s["ModifiedDate"] = MemberStore.Today;
        s["ModifiedBy"] = J.S(c.Member, "userName");
        c.Store.PendingCards.Remove(fp);
        return null;
    }

    static string StoreCheck(Call c, string account, string routing, string bank, string name, string description, string isHsa)
    {
        account = account?.Trim(); routing = routing?.Trim();
        if (string.IsNullOrEmpty(account) || account.Length < 4 || account.Length > 17 || !account.All(char.IsDigit) || !Crypto.RoutingNumber(routing)) return "Invalid";
        if (string.IsNullOrWhiteSpace(description) || description.Contains('-')) return "Invalid";
        if (Settings(c.Member).Any(s => J.S(s, "AccountNumberFull") == account && J.S(s, "RoutingNumber") == routing)) return "Duplicate";
        if (DescriptionTaken(c.Member, description, 0)) return "Duplicate";
        var s = NewSetting(c, Check, description.Trim(), isHsa);
        s["AccountNumberFull"] = account; s["RoutingNumber"] = routing; s["BankName"] = bank ?? ""; s["NameOnAccount"] = name ?? "";
        return null;
    }

    static JsonNode MemberNewCard(Call c)
    {
        string failed;
        if (c.S("PaymentMethod") == Check)
            failed = StoreCheck(c, c.S("AccountNumber"), c.S("RoutingNumber"), c.S("BankName"), c.S("NameOnCard") ?? c.S("NameOnAccount"), c.S("Description"), c.S("IsHSA"));
        else
        {
            var fp = c.S("CardFingerPrintID") ?? "";
            var editing = Setting(c.Member, c.S("InsuredPaymentSettingRID"));
            failed = c.Store.PendingCards.TryGetValue(fp, out var pending) && J.I(pending, "InsuredRid") == c.Rid
                ? StoreCard(c, pending, editing == null ? 0 : J.L(editing, "InsuredPaymentSettingRID"))
                : "CardIncorrect";
        }
        return J.Flat(("Success", failed == null ? "True" : "False"), ("Failed", failed ?? ""));
    }

    static JsonNode MemberDeleteCard(Call c)
    {
        var s = Setting(c.Member, c.S("InsuredPaymentSettingRID"));
        if (s == null || J.True(s, "DefaultCard") || J.S(s, "Automate") == "True")
            return J.Flat(("Success", "False"), ("errorBrief", "A default or automatic payment method cannot be deleted."));
        J.ArrayOf(c.Member, "PaymentSettings").Remove(s);
        return J.Flat(("Success", "True"), ("errorBrief", ""));
    }

    static JsonNode UpdateDefaultCard(Call c)
    {
        // The app sends the InsuredPaymentSettingRID under the name SecuredReferenceID.
        var id = c.S("SecuredReferenceID");
        var s = Setting(c.Member, id) ?? Settings(c.Member).FirstOrDefault(x => J.S(x, "SecuredReferenceID") == id);
        if (s == null) return J.Flat(("Success", "False"));
        foreach (var x in Settings(c.Member).Where(x => J.S(x, "PaymentMethod") == J.S(s, "PaymentMethod"))) x["DefaultCard"] = x == s;
        s["ModifiedDate"] = MemberStore.Today;
        return J.Flat(("Success", "True"));
    }

    static JsonNode ValidateRoutingNumber(Call c)
    {
        var saved = Setting(c.Member, c.S("InsuredPaymentSettingRID"));
        var routing = saved != null ? J.S(saved, "RoutingNumber") : c.S("RoutingNumber")?.Trim();
        return J.Flat(("Success", Crypto.RoutingNumber(routing) ? "True" : "False"));
    }

    // ---- paying ----
    static decimal Amount(Call c) => J.Money(c.S("Amount")) ?? 0;

    /// <summary>Echo of the request (flat strings) plus the given pairs: the gateway replies are posted on to the recording call.</summary>
    static JsonObject Echo(Call c, params (string, object)[] extra)
    {
        var o = new JsonObject();
        foreach (var kv in c.Body) o[kv.Key] = kv.Value is JsonValue ? JsonValue.Create(J.Text(kv.Value)) : null;
        foreach (var (k, v) in extra) o[k] = v == null ? null : JsonValue.Create(J.Str(v));
        return o;
    }

    static JsonObject NewCharge(Call c, decimal amount, JsonObject setting, string last4)
    {
        var id = "ch_" + Crypto.RandomToken(12);
        var charge = new JsonObject { ["InsuredRid"] = c.Rid, ["Amount"] = amount, ["Last4"] = last4, ["SettingRid"] = setting == null ? 0 : J.L(setting, "InsuredPaymentSettingRID") };
        c.Store.Charges[id] = charge;
        return new JsonObject { ["ChargeID"] = id };
    }

    static JsonObject AddPayment(Call c, decimal amount, string method, string last4, string status, string description, long settingRid)
    {
        var p = new JsonObject
        {
            ["PaymentConfirmationNumber"] = c.Store.NewConfirmationNumber(), ["TransactionDate"] = MemberStore.Today, ["Amount"] = amount,
            ["PaymentType"] = method, ["EndingDigit"] = last4, ["PaymentStatus"] = status, ["Description"] = description ?? "",
            ["InsuredPaymentSettingRID"] = settingRid,
        };
        J.ArrayOf(c.Member, "Payments").Add(p);
        return p;
    }

    /// <summary>Saved card, gateway step: charge it (an expired card is declined, and the decline is recorded). The payment is recorded by MakePayment.</summary>
    static JsonNode ChargeSavedCard(Call c)
    {
        var s = Setting(c.Member, c.S("InsuredPaymentSettingRID"))
            ?? Settings(c.Member).FirstOrDefault(x => J.S(x, "PaymentMethod") == Card && J.S(x, "CardCustomerID") == c.S("CardCustomerID"));
        var amount = Amount(c);
        if (s == null || J.S(s, "PaymentMethod") != Card || amount <= 0) return Echo(c, ("Status", "Invalid card or amount"));
        if (Expired(s))
        {
            AddPayment(c, amount, Card, J.S(s, "Last4"), "Declined", J.S(s, "Description"), J.L(s, "InsuredPaymentSettingRID"));
            return Echo(c, ("Status", "Failed"), ("CardNumber", J.S(s, "Last4")));
        }
        var ch = NewCharge(c, amount, s, J.S(s, "Last4"));
        return Echo(c, ("Status", "Success"), ("ChargeID", J.S(ch, "ChargeID")), ("CardNumber", J.S(s, "Last4")), ("AccountNumber", ""),
            ("Amount", amount), ("InsuredPaymentSettingRID", J.S(s, "InsuredPaymentSettingRID")));
    }

    /// <summary>New card, gateway step: check and charge it; a failed check comes back as a "Declined" status. Recorded by MakeOnetimePayment.</summary>
    static JsonNode ChargeNewCard(Call c)
    {
        var f = CardFields(c, Crypto.PasswordsAndPayNowCard, Crypto.AddNewCard);
        var amount = Amount(c);
        var problem = CardProblem(f) ?? (amount <= 0 ? "Declined: the amount is not valid." : null);
        if (problem != null)
        {
            if (!problem.Contains("Declined")) problem = "Declined: " + problem;
            return J.Flat(("Status", problem), ("CardNumber", ""), ("AccountNumber", ""), ("Amount", amount));
        }
        var save = J.True(c.Body, "SavedMode");
        var p = PendingCard(c, f);
        var ch = NewCharge(c, amount, null, J.S(p, "Last4"));
        c.Store.Charges[J.S(ch, "ChargeID")]["SaveCard"] = save ? J.S(p, "CardFingerPrintID") : "";
        return J.Flat(("Status", "Success"), ("ChargeID", J.S(ch, "ChargeID")), ("CardNumber", J.S(p, "Last4")), ("AccountNumber", ""),
            ("Amount", amount), ("InsuredRID", c.Rid), ("PaymentMethod", Card), ("SavedMode", save ? "True" : "False"), ("IsActive", "True"),
            ("IsHSA", J.S(p, "IsHSA")), ("Description", J.S(p, "Description")), ("NameOnCard", J.S(p, "Name")), ("ExpirationDate", J.S(p, "ExpirationDate")),
            ("BillingAddress1", J.S(p, "Address1")), ("BillingAddress2", J.S(p, "Address2")), ("BillingCity", J.S(p, "City")),
            ("BillingState", J.S(p, "State")), ("BillingZip", J.S(p, "ZIP")), ("CardCustomerID", J.S(p, "CardCustomerID")),
            ("CardFingerPrintID", J.S(p, "CardFingerPrintID")), ("CVC", null),
            ("FirstName", c.S("FirstName")), ("LastName", c.S("LastName")), ("emailAddress", c.S("emailAddress")), ("ModifiedBy", c.S("ModifiedBy")));
    }

    static JsonObject ReceiptReply(Call c, JsonObject p, string status)
    {
        var m = c.Member;
        bool card = J.S(p, "PaymentType") == Card;
        return J.Flat(("Status", status), ("PaymentConfirmationNumber", J.S(p, "PaymentConfirmationNumber")), ("Amount", J.D(p, "Amount")),
            ("CardNumber", card ? J.S(p, "EndingDigit") : ""), ("AccountNumber", card ? "" : J.S(p, "EndingDigit")),
            ("emailAddress", J.S(m, "emailaddress")), ("FirstName", J.S(m, "FirstName")), ("LastName", J.S(m, "LastName")),
            ("TransactionDate", J.S(p, "TransactionDate")), ("PaymentType", J.S(p, "PaymentType")), ("Description", J.S(p, "Description")));
    }

    static void MailReceipt(Call c, JsonObject p)
    {
        var m = c.Member;
        c.Store.Mail(J.S(m, "emailaddress"), "SIMPLICITY payment confirmation " + J.S(p, "PaymentConfirmationNumber"),
            $"Dear {J.S(m, "FirstName")},\n\nThank you for your payment.\nAmount: {HomeHandlers.Money(J.D(p, "Amount"))}\nDate: {J.S(p, "TransactionDate")}\n" +
            $"Paid with: {J.S(p, "PaymentType")} ending in {J.S(p, "EndingDigit")}\nConfirmation number: {J.S(p, "PaymentConfirmationNumber")}\n" +
            $"Current balance: {HomeHandlers.Money(J.D(c.Store.Summary(m), "CurrentBalance"))}\n");
    }

    /// <summary>MakeOnetimePayment and MakePayment: record a charged card (by ChargeID, once) or a check payment, lowering the balance.</summary>
    static JsonNode RecordPayment(Call c)
    {
        var chargeId = c.S("ChargeID");
        if (!string.IsNullOrEmpty(chargeId))
        {
            if (!c.Store.Charges.TryGetValue(chargeId, out var ch) || J.I(ch, "InsuredRid") != c.Rid)
                return J.Flat(("Status", "Unknown charge"), ("CardNumber", ""), ("AccountNumber", ""), ("Amount", "0"), ("emailAddress", ""),
                    ("PaymentConfirmationNumber", ""), ("FirstName", ""), ("LastName", ""));
            var done = J.S(ch, "Recorded");
            var existing = J.Arr(c.Member, "Payments").Select(x => x.AsObject()).FirstOrDefault(x => J.S(x, "PaymentConfirmationNumber") == done);
            if (existing != null) return ReceiptReply(c, existing, "Success");
            var setting = Setting(c.Member, J.S(ch, "SettingRid"));
            var desc = setting != null ? J.S(setting, "Description") : c.S("Description");
            var p = AddPayment(c, J.D(ch, "Amount"), Card, J.S(ch, "Last4"), "Paid", desc, J.L(ch, "SettingRid"));
            ch["Recorded"] = J.S(p, "PaymentConfirmationNumber");
            var fp = J.S(ch, "SaveCard");
            if (!string.IsNullOrEmpty(fp) && c.Store.PendingCards.TryGetValue(fp, out var pending)) StoreCard(c, pending, 0);
            MailReceipt(c, p);
            return ReceiptReply(c, p, "Success");
        }

        // Check payment: a saved account (by its setting id) or a new one (full account and routing number).
        var amount = Amount(c);
        var saved = Setting(c.Member, c.S("InsuredPaymentSettingRID"));
        string account = saved != null ? J.S(saved, "AccountNumberFull") : c.S("AccountNumber")?.Trim();
        string routing = saved != null ? J.S(saved, "RoutingNumber") : c.S("RoutingNumber")?.Trim();
        bool ok = amount > 0 && (saved == null || J.S(saved, "PaymentMethod") == Check)
            && !string.IsNullOrEmpty(account) && account.All(char.IsDigit) && account.Length >= 4 && Crypto.RoutingNumber(routing);
        if (!ok)
            return J.Flat(("Status", "Failed"), ("CardNumber", ""), ("AccountNumber", MemberStore.Tail(account)), ("Amount", amount),
                ("emailAddress", J.S(c.Member, "emailaddress")), ("PaymentConfirmationNumber", ""), ("FirstName", J.S(c.Member, "FirstName")), ("LastName", J.S(c.Member, "LastName")));
        if (saved == null && J.True(c.Body, "SavedMode"))
            StoreCheck(c, account, routing, c.S("BankName"), c.S("NameOnCard"), c.S("Description"), c.S("IsHSA"));
        var pay = AddPayment(c, amount, Check, MemberStore.Tail(account), "Paid", saved != null ? J.S(saved, "Description") : c.S("Description"),
            saved == null ? 0 : J.L(saved, "InsuredPaymentSettingRID"));
        MailReceipt(c, pay);
        return ReceiptReply(c, pay, "Success");
    }

    static JsonNode Receipt(Call c)
    {
        var m = c.Member;
        var number = c.S("PaymentConfirmationNumber");
        var payments = J.Arr(m, "Payments").Select(x => x.AsObject()).ToList();
        // Older callers send no confirmation number: take the latest payment of that amount.
        var p = !string.IsNullOrEmpty(number)
            ? payments.FirstOrDefault(x => J.S(x, "PaymentConfirmationNumber") == number)
            : payments.LastOrDefault(x => J.D(x, "Amount") == Amount(c));
        if (p == null) return J.Flat(("SuccessPaymentPDFUrl", ""));
        return J.Flat(("SuccessPaymentPDFUrl", c.DocumentUrl("SIMPLICITY Payment Receipt", new List<string>
        {
            $"Member: {J.S(m, "FirstName")} {J.S(m, "LastName")}   Member ID: {J.S(m, "MemberID")}",
            "",
            $"Confirmation number: {J.S(p, "PaymentConfirmationNumber")}",
            $"Date: {J.S(p, "TransactionDate")}",
            $"Amount: {HomeHandlers.Money(J.D(p, "Amount"))}",
            $"Paid with: {J.S(p, "PaymentType")} ending in {J.S(p, "EndingDigit")} ({J.S(p, "Description")})",
            $"Status: {J.S(p, "PaymentStatus")}",
            "This transaction will appear as Brightpay on your card or bank statement.",
        })));
    }

    // ---- automatic payments and the payment plan ----
    static JsonNode UpdateAutomaticPaymentSettings(Call c)
    {
        var m = c.Member;
        var today = MemberStore.Today;
        var lines = new List<string>();
        if (J.True(c.Body, "IsPaymentPlanUpdate")) lines.Add(EnrollPlan(c.Store, m));
        var automate = c.S("Automate");
        if (automate == "True")
        {
            var s = Setting(m, c.S("InsuredPaymentSettingRID")) ?? Setting(m, c.S("CardNumber")) ?? Setting(m, c.S("AccountNumber"));
            if (s == null) return J.Flat(("Success", "False"));
            if (J.S(s, "PaymentMethod") == Card && Expired(s)) return J.Flat(("Success", "False"));
            foreach (var x in Settings(m)) x["Automate"] = x == s ? "True" : "False";
            s["Amount"] = c.S("Amount") ?? "True";
            s["ModifiedDate"] = today;
            m["IsAutomaticPay"] = "True";
            m["AutomaticModifiedDate"] = today;
            var due = MemberStore.ParseDate(J.S(c.Store.Summary(m), "DueDate"));
            lines.Add($"Automatic payments are set up with your {MemberStore.EndingText(s)} ({J.S(s, "Description")})" +
                (due == null || due.Value.Year < 2000 ? "." : $", on day {due.Value.Day} of each month."));
        }
        else if (automate == "False")
        {
            foreach (var x in Settings(m)) x["Automate"] = "False";
            m["IsAutomaticPay"] = "False";
            m["AutomaticModifiedDate"] = today;
            lines.Add("Your automatic payments have been cancelled.");
        }
        if (lines.Count == 0) return J.Flat(("Success", "False"));
        c.Store.Mail(J.S(m, "emailaddress"), "Your SIMPLICITY payment settings", $"Dear {J.S(m, "FirstName")},\n\n{string.Join("\n", lines)}\n");
        return J.Flat(("Success", "True"));
    }

    /// <summary>Payment plan enrolment: the current balance in 12 interest-free monthly payments. Returns the mail line.</summary>
    public static string EnrollPlan(MemberStore store, JsonObject m)
    {
        var today = MemberStore.Today;
        var monthly = Math.Round(Math.Max(0, J.D(store.Summary(m), "CurrentBalance")) / 12, 2);
        if (J.S(m, "PayFull") != "False") m["PlanEnrollmentDate"] = today;
        m["PayFull"] = "False";
        m["PlanModifiedDate"] = today;
        m["PlanMonthly"] = monthly;
        m["PlanPaymentsBefore"] = J.Arr(m, "Payments").Count();
        return $"You are enrolled in the SIMPLICITY payment plan: 12 interest-free monthly payments of {HomeHandlers.Money(monthly)}.";
    }

    const string AutomaticTerms =
        "<h3>SIMPLICITY Automatic Payment Terms and Conditions</h3>" +
        "<p>By enrolling you authorize SIMPLICITY to charge the payment method you selected for the amount due shown on each statement, on its due date.</p>" +
        "<p>You may change the payment method or cancel automatic payments at any time in the app; changes made after a payment has started apply to the next statement.</p>" +
        "<p>If a payment is declined you will be notified by email and the amount remains due.</p>";
}
