// Stand-in for the Simplicity web service: account summary, statements, claims and payment history.
using System.Text.Json.Nodes;

namespace SimplicityApi;

public static class HomeHandlers
{
    public static void Map(Dictionary<string, (bool Public, Handler Run)> r)
    {
        r["MemberProfile/InsuredSummary"] = (false, c => c.Store.Summary(c.Member));
        r["MemberProfile/ViewStatement"] = (false, ViewStatement);
        r["MemberProfile/statementHistory"] = (false, c => StatementRows(c.Member, null, null));
        r["MemberProfile/FilteredStatementHistory"] = (false, c => StatementRows(c.Member, Date(c, "fromPaymentDate"), Date(c, "toPaymentDate")));
        r["MemberProfile/ViewStatementHistory"] = (false, ViewStatementHistory);
        r["MemberProfile/SendStatement"] = (false, SendStatement);
        r["MemberProfile/ClaimHistory"] = (false, c => ClaimRows(c, filter: false));
        r["MemberProfile/FilteredclaimHistory"] = (false, c => ClaimRows(c, filter: true));
        r["Document/EdocumentforApps"] = (false, EdocumentforApps);
        // The "Contact Simplicity" claim inquiry (src/Fragments/ContactSimplicity.cs).
        r["MemberProfile/ContactSimplicity"] = (false, ClaimInquiry);
        r["MemberProfile/paymentHistory"] = (false, c => PaymentRows(c, filter: false));
        r["MemberProfile/FilteredPaymentHistory"] = (false, c => PaymentRows(c, filter: true));
        r["MemberProfile/ViewPaymentPDF"] = (false, ViewPaymentPdf);
    }

    static DateTime? Date(Call c, string key) => MemberStore.ParseDate(c.S(key));

    // ---- statements ----
    static JsonObject FindStatement(JsonObject m, string rid, string from = null, string to = null)
    {
        var list = J.Arr(m, "Statements").Select(s => s.AsObject());
        return list.FirstOrDefault(s => !string.IsNullOrEmpty(rid) && J.S(s, "InsuredStatementRID") == rid.Trim())
            ?? list.FirstOrDefault(s => from != null && MemberStore.SameDate(J.S(s, "FromDate"), from) && MemberStore.SameDate(J.S(s, "ToDate"), to));
    }

    static JsonArray StatementRows(JsonObject m, DateTime? from, DateTime? to)
    {
        var rows = new JsonArray();
        foreach (var s in J.Arr(m, "Statements").Select(x => x.AsObject()).OrderByDescending(x => MemberStore.ParseDate(J.S(x, "ToDate"))))
        {
            var f = MemberStore.ParseDate(J.S(s, "FromDate")); var t = MemberStore.ParseDate(J.S(s, "ToDate"));
            if (from != null && t < from) continue; // the statement period must overlap [from, to]
            if (to != null && f > to) continue;
            rows.Add(new JsonObject
            {
                ["StatementDate"] = $"{J.S(s, "FromDate")}-{J.S(s, "ToDate")}",
                ["FromDate"] = J.S(s, "FromDate"),
                ["ToDate"] = J.S(s, "ToDate"),
                ["DueDate"] = J.S(s, "DueDate"),
                ["DeliveryDate"] = J.S(s, "DeliveryDate"),
                ["AmountDue"] = MemberStore.StatementDue(s),
                ["InsuredStatementRID"] = J.S(s, "InsuredStatementRID"),
                ["isError"] = false,
                ["errorBrief"] = "",
            });
        }
        return rows;
    }

    static string StatementUrl(Call c, JsonObject s)
    {
        var m = c.Member;
        return c.DocumentUrl("SIMPLICITY Statement", new List<string>
        {
            $"Member: {J.S(m, "FirstName")} {J.S(m, "LastName")}   Member ID: {J.S(m, "MemberID")}   Group: {J.S(m, "Groupnumber")}",
            $"{J.S(m, "Addressline1")} {J.S(m, "Addressline2")}, {J.S(m, "City")}, {J.S(m, "State")} {J.S(m, "Zip")}",
            "",
            $"Statement: {J.S(s, "InsuredStatementRID")}",
            $"Statement period: {J.S(s, "FromDate")} - {J.S(s, "ToDate")}",
            $"Delivered: {J.S(s, "DeliveryDate")}",
            $"Previous balance: {Money(J.D(s, "PreviousBalance"))}",
            $"Payments received: {Money(J.D(s, "PaymentsReceived"))}",
            $"Credit adjustments: {Money(J.D(s, "CreditAdjustments"))}",
            $"Amount paid by {J.S(m, "EmployerName")}: {Money(J.D(s, "PayorPayment"))}",
            $"New charges: {Money(J.D(s, "StatementAmount"))}",
            $"Late fee: {Money(J.D(s, "LateFee"))}",
            $"Amount due: {Money(MemberStore.StatementDue(s))}",
            $"Due date: {J.S(s, "DueDate")}",
        });
    }

    public static string Money(decimal d) => d.ToString("$#,##0.00;($#,##0.00)", MemberStore.Inv);

    static JsonNode ViewStatement(Call c)
    {
        var s = FindStatement(c.Member, c.S("InsuredStatementRID"), c.S("FromDate"), c.S("ToDate"));
        // "Not found" must be a non-empty URL value plus Failed "NotFound" for the app to say so.
        if (s == null) return J.Flat(("SuccessStatementPDFUrl", "NotFound"), ("Failed", "NotFound"));
        return J.Flat(("SuccessStatementPDFUrl", StatementUrl(c, s)), ("Failed", ""));
    }

    static JsonNode ViewStatementHistory(Call c)
    {
        var s = FindStatement(c.Member, c.S("InsuredStatementRID") ?? c.S("FromDate"));
        return J.Flat(("SuccessStatementPDFUrl", s == null ? "False" : StatementUrl(c, s)));
    }

    static JsonNode SendStatement(Call c)
    {
        var m = c.Member;
        var s = FindStatement(m, c.S("InsuredStatementRID"), c.S("FromDate"), c.S("ToDate"));
        var to = J.S(m, "emailaddress");
        if (s == null || string.IsNullOrEmpty(to)) return J.Flat(("Success", "False"));
        c.Store.Mail(to, $"Your SIMPLICITY statement {J.S(s, "FromDate")} - {J.S(s, "ToDate")}",
            $"Dear {J.S(m, "FirstName")},\n\nYour statement for {J.S(s, "FromDate")} - {J.S(s, "ToDate")} (amount due {Money(MemberStore.StatementDue(s))}, due {J.S(s, "DueDate")}) is here:\n{StatementUrl(c, s)}\n");
        return J.Flat(("Success", "True"));
    }

    // ---- claims ----
    static JsonArray ClaimRows(Call c, bool filter)
    {
        var rows = new JsonArray();
        var from = Date(c, "fromStartServiceDate"); var to = Date(c, "tostartservice");
        var patient = c.S("patientName")?.Trim(); var provider = c.S("providerName")?.Trim(); var net = c.S("inSimplicityNetwork")?.Trim();
        foreach (var cl in J.Arr(c.Member, "Claims").Select(x => x.AsObject()).OrderByDescending(x => MemberStore.ParseDate(J.S(x, "StatementDate"))))
        {
            if (filter)
            {
                var d = MemberStore.ParseDate(J.S(cl, "StatementDate"));
                if (from != null && d < from) continue;
                if (to != null && d > to) continue;
                if (!string.IsNullOrEmpty(patient) && (J.S(cl, "PatientName") ?? "").IndexOf(patient, StringComparison.OrdinalIgnoreCase) < 0) continue;
                if (!string.IsNullOrEmpty(provider) && (J.S(cl, "ProviderName") ?? "").IndexOf(provider, StringComparison.OrdinalIgnoreCase) < 0) continue;
                if (!string.IsNullOrEmpty(net) && !string.Equals(J.S(cl, "InNetwork"), net, StringComparison.OrdinalIgnoreCase)) continue;
            }
            rows.Add(cl.DeepClone());
        }
        return rows;
    }

    static JsonObject FindClaim(Call c) =>
        J.Arr(c.Member, "Claims").Select(x => x.AsObject()).FirstOrDefault(x =>
            string.Equals(J.S(x, "ClaimNumber"), c.S("ClaimNumber")?.Trim(), StringComparison.OrdinalIgnoreCase)
            && (string.IsNullOrEmpty(c.S("PClaimNumber")) || string.Equals(J.S(x, "PClaimNumber"), c.S("PClaimNumber").Trim(), StringComparison.OrdinalIgnoreCase)));

    static JsonNode EdocumentforApps(Call c)
    {
        var cl = FindClaim(c);
        if (cl == null || string.IsNullOrEmpty(J.S(cl, "EOBID"))) return J.Flat(("SuccessEOBUrl", "False")); // no EOB issued for this claim
        var m = c.Member;
        var url = c.DocumentUrl("SIMPLICITY Explanation of Benefits", new List<string>
        {
            $"Member: {J.S(m, "FirstName")} {J.S(m, "LastName")}   Group: {J.S(cl, "GroupNumber")}   Certificate: {J.S(cl, "CertificateNumber")}",
            "",
            $"Claim number: {J.S(cl, "ClaimNumber")}   ({J.S(cl, "PClaimNumber")}, {J.S(cl, "TPAID")})",
            $"Patient: {J.S(cl, "PatientName")}",
            $"Provider: {J.S(cl, "ProviderName")}   In network: {J.S(cl, "InNetwork")}",
            $"Service date: {J.S(cl, "StatementDate")}",
            $"Billed charges: {Money(J.D(cl, "BilledCharges"))}",
            $"Allowed charges: {Money(J.D(cl, "AllowedCharges"))}",
            $"Benefit payments (plan paid): {Money(J.D(cl, "BenefitPayments"))}",
            $"Deductible: {Money(J.D(cl, "Deductible"))}",
            $"Coinsurance: {Money(J.D(cl, "CoInsurance"))}",
            $"Copayments: {Money(J.D(cl, "CoPayments"))}",
            $"Ineligible: {Money(J.D(cl, "Ineligible"))}",
            $"Member responsibility: {Money(J.D(cl, "Deductible") + J.D(cl, "CoInsurance"))}",
        });
        return J.Flat(("SuccessEOBUrl", url));
    }

    static JsonNode ClaimInquiry(Call c)
    {
        var cl = FindClaim(c);
        var reason = c.S("Reason")?.Trim();
        if (cl == null || string.IsNullOrEmpty(reason) || !J.True(cl, "CompletePay") || J.True(cl, "ExceptionFlag"))
            return J.Flat(("Success", "False"), ("errorBrief", "This claim cannot take an inquiry."));
        cl["ExceptionFlag"] = true;
        cl["EnquiryDate"] = MemberStore.Today;
        cl["Reason"] = reason;
        cl["Comments"] = c.S("Comments") ?? "";
        var m = c.Member;
        c.Store.Mail(J.S(m, "emailaddress"), $"We received your inquiry about claim {J.S(cl, "ClaimNumber")}",
            $"Dear {J.S(m, "FirstName")},\n\nReason: {reason}\nComments: {J.S(cl, "Comments")}\nWe will contact you about claim {J.S(cl, "ClaimNumber")}.\n");
        return J.Flat(("Success", "True"), ("errorBrief", ""));
    }

    // ---- payment history ----
    static List<JsonObject> FilteredPayments(Call c, bool filter)
    {
        var status = c.S("paymentStatus")?.Trim(); var method = c.S("paymentMethod")?.Trim();
        var from = Date(c, "fromPaymentDate"); var to = Date(c, "toPaymentDate");
        return J.Arr(c.Member, "Payments").Select(x => x.AsObject()).Reverse() // newest first, also within a day
            .Where(p => !filter || (
                (string.IsNullOrEmpty(status) || string.Equals(J.S(p, "PaymentStatus"), status, StringComparison.OrdinalIgnoreCase)) &&
                (string.IsNullOrEmpty(method) || string.Equals(J.S(p, "PaymentType"), method, StringComparison.OrdinalIgnoreCase)) &&
                (from == null || MemberStore.ParseDate(J.S(p, "TransactionDate")) >= from) &&
                (to == null || MemberStore.ParseDate(J.S(p, "TransactionDate")) <= to)))
            .OrderByDescending(p => MemberStore.ParseDate(J.S(p, "TransactionDate"))).ToList();
    }

    static JsonArray PaymentRows(Call c, bool filter)
    {
        var rows = new JsonArray();
        foreach (var p in FilteredPayments(c, filter))
            rows.Add(new JsonObject
            {
                ["TransactionDate"] = J.S(p, "TransactionDate"),
                ["Amount"] = (double)J.D(p, "Amount"),
                ["PaymentType"] = J.S(p, "PaymentType"),
                ["EndingDigit"] = J.S(p, "EndingDigit"),
                ["PaymentStatus"] = J.S(p, "PaymentStatus"),
                ["Description"] = J.S(p, "Description"),
                ["PaymentConfirmationNumber"] = J.S(p, "PaymentConfirmationNumber"),
                ["isError"] = false,
                ["errorBrief"] = "",
            });
        return rows;
    }

    static JsonNode ViewPaymentPdf(Call c)
    {
        var m = c.Member;
        var lines = new List<string> { $"Member: {J.S(m, "FirstName")} {J.S(m, "LastName")}   Member ID: {J.S(m, "MemberID")}", "" };
        var list = FilteredPayments(c, true);
        if (list.Count == 0) lines.Add("No payments match.");
        foreach (var p in list)
            lines.Add($"{J.S(p, "TransactionDate")}   {Money(J.D(p, "Amount")),10}   {J.S(p, "PaymentType")} ending {J.S(p, "EndingDigit")}   {J.S(p, "PaymentStatus")}   {J.S(p, "PaymentConfirmationNumber")}");
        return J.Flat(("SuccessPaymentPDFUrl", c.DocumentUrl("SIMPLICITY Payment History", lines)));
    }
}
