// Stand-in for the Simplicity web service: the member data (from data.json, kept in memory), tokens, outbox and documents.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimplicityApi;

public sealed class MemberStore
{
    public static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    public const string NoDate = "01/01/1900";

    public JsonObject Data { get; }
    public JsonArray Members => (JsonArray)Data["Members"];
    public string ApplicationVersion => J.S(Data, "ApplicationVersion") ?? "1.0.0";
    public string DataFile { get; }
    public string OutboxDir { get; }
    /// <summary>Every mail written, oldest first: {To, Subject, Body, File}.</summary>
    public List<JsonObject> Outbox { get; } = new();
    public object Sync { get; } = new();

    readonly Dictionary<string, int> tokens = new();
    readonly Dictionary<string, (string Title, List<string> Lines)> documents = new();
    /// <summary>Cards checked by a gateway call, keyed by CardFingerPrintID, waiting to be stored or charged.</summary>
    public Dictionary<string, JsonObject> PendingCards { get; } = new();
    /// <summary>Gateway charges keyed by ChargeID: {InsuredRid, Amount, Recorded(confirmation number)}.</summary>
    public Dictionary<string, JsonObject> Charges { get; } = new();

    public MemberStore(string dataFile, string outboxDir)
    {
        DataFile = Path.GetFullPath(dataFile);
        OutboxDir = Path.GetFullPath(outboxDir ?? Path.Combine(Path.GetDirectoryName(DataFile)!, "outbox"));
        Data = JsonNode.Parse(File.ReadAllText(DataFile), documentOptions: new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip })!.AsObject();
    }

    // ---- finding members ----
    public IEnumerable<JsonObject> All => Members.Select(m => m.AsObject());

    public JsonObject FindByUsername(string userName) =>
        string.IsNullOrWhiteSpace(userName) ? null
        : All.FirstOrDefault(m => string.Equals(J.S(m, "userName"), userName.Trim(), StringComparison.OrdinalIgnoreCase));

    public JsonObject FindByRid(int rid) => All.FirstOrDefault(m => J.I(m, "InsuredRid") == rid);

    public JsonObject FindByRid(string rid) => int.TryParse(rid?.Trim(), out var r) ? FindByRid(r) : null;

    /// <summary>Group number and member id (the id may be given without its "-NN" suffix); date of birth when given.</summary>
    public JsonObject FindByIds(string group, string memberId, string dob = null)
    {
        group = group?.Trim(); memberId = memberId?.Trim();
        if (string.IsNullOrEmpty(group) || string.IsNullOrEmpty(memberId)) return null;
        return All.FirstOrDefault(m =>
        {
            var id = J.S(m, "MemberID") ?? "";
            bool idOk = string.Equals(id, memberId, StringComparison.OrdinalIgnoreCase)
                || string.Equals(id.Split('-')[0], memberId, StringComparison.OrdinalIgnoreCase);
            bool dobOk = dob == null || SameDate(J.S(m, "DateOfBirth"), dob);
            return idOk && dobOk && string.Equals(J.S(m, "Groupnumber"), group, StringComparison.OrdinalIgnoreCase);
        });
    }

    public static bool IsRegistered(JsonObject m) => !string.IsNullOrEmpty(J.S(m, "userName"));

    // ---- tokens ----
    public string IssueToken(JsonObject m)
    {
        var t = Crypto.RandomToken();
        tokens[t] = J.I(m, "InsuredRid");
        return t;
    }

    public JsonObject MemberForToken(string token) =>
        token != null && tokens.TryGetValue(token, out var rid) ? FindByRid(rid) : null;

    // ---- mail ----
    public void Mail(string to, string subject, string body)
    {
        Directory.CreateDirectory(OutboxDir);
        var file = Path.Combine(OutboxDir, $"{DateTime.Now:yyyyMMdd-HHmmss-fff}-{Outbox.Count + 1:D3}-{Safe(subject)}.txt");
        var text = $"To: {to}\nSubject: {subject}\nDate: {DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss", Inv)}\n\n{body}\n";
        File.WriteAllText(file, text);
        Outbox.Add(new JsonObject { ["To"] = to, ["Subject"] = subject, ["Body"] = body, ["File"] = file });
        Console.WriteLine("---- mail (outbox) ----\n" + text + "-----------------------");
    }

    static string Safe(string s) => new string((s ?? "").Select(c => char.IsLetterOrDigit(c) ? c : '-').ToArray()).Trim('-');

    // ---- documents ----
    public string AddDocument(string title, List<string> lines)
    {
        var id = Crypto.RandomToken(12);
        documents[id] = (title, lines);
        return id;
    }

    public byte[] Document(string id) =>
        documents.TryGetValue(id, out var d) ? Pdf.Page(d.Title, d.Lines) : null;

    // ---- ids ----
    public long NextSettingRid() =>
        All.SelectMany(m => J.Arr(m, "PaymentSettings")).Select(s => J.L(s.AsObject(), "InsuredPaymentSettingRID")).DefaultIfEmpty(7000).Max() + 1;

    public string NewConfirmationNumber() => "BP" + DateTime.Now.ToString("yyMMdd", Inv) + Crypto.RandomDigits(4);

    // ---- account summary, computed from the newest statement and the payments made since ----
    public static JsonObject CurrentStatement(JsonObject m) =>
        J.Arr(m, "Statements").Select(s => s.AsObject()).OrderByDescending(s => ParseDate(J.S(s, "ToDate")) ?? DateTime.MinValue).FirstOrDefault();

    public static decimal StatementDue(JsonObject s) =>
        J.D(s, "PreviousBalance") - J.D(s, "PaymentsReceived") - J.D(s, "CreditAdjustments") + J.D(s, "StatementAmount") + J.D(s, "LateFee");

    public static List<JsonObject> PaymentsSince(JsonObject m, JsonObject statement)
    {
        var after = statement == null ? DateTime.MinValue : ParseDate(J.S(statement, "ToDate")) ?? DateTime.MinValue;
        return J.Arr(m, "Payments").Select(p => p.AsObject()).Reverse()
            .Where(p => J.S(p, "PaymentStatus") == "Paid" && (ParseDate(J.S(p, "TransactionDate")) ?? DateTime.MinValue) > after)
            .OrderByDescending(p => ParseDate(J.S(p, "TransactionDate"))).ToList();
    }

    public JsonObject Summary(JsonObject m)
    {
        var s = CurrentStatement(m);
        var since = PaymentsSince(m, s);
        decimal paid = since.Sum(p => J.D(p, "Amount"));
        decimal due = s == null ? 0 : StatementDue(s);
        decimal balance = due - paid;
        decimal amountDue = Math.Max(0, balance);
        bool onPlan = J.S(m, "PayFull") == "False";
        decimal planMin = J.D(m, "PlanMonthly");
        // On a plan, the minimum is the monthly instalment less what was paid since the statement and after the plan last changed.
        var planFrom = ParseDate(J.S(m, "PlanModifiedDate")) ?? DateTime.MinValue;
        var beforePlan = J.Arr(m, "Payments").Take((int)J.L(m, "PlanPaymentsBefore")).ToList();
        decimal paidToMin = since.Where(p => ParseDate(J.S(p, "TransactionDate")) >= planFrom && !beforePlan.Contains(p)).Sum(p => J.D(p, "Amount"));
        decimal newMin = onPlan ? Math.Min(amountDue, Math.Max(0, planMin - paidToMin)) : amountDue;
        var auto = J.Arr(m, "PaymentSettings").Select(x => x.AsObject()).FirstOrDefault(x => J.S(x, "Automate") == "True");
        var list = new JsonArray();
        foreach (var p in since) list.Add(new JsonObject { ["CreatedOn"] = J.S(p, "TransactionDate"), ["PaymentAmount"] = J.D(p, "Amount") });
        return new JsonObject
        {
            ["FromDate"] = s == null ? NoDate : J.S(s, "FromDate"),
            ["ToDate"] = s == null ? NoDate : J.S(s, "ToDate"),
            ["DueDate"] = s == null ? NoDate : J.S(s, "DueDate"),
            ["InsuredStatementRID"] = s == null ? "0" : J.S(s, "InsuredStatementRID"),
            ["StatementAmount"] = s == null ? 0 : J.D(s, "StatementAmount"),
            ["PayorPayment"] = s == null ? 0 : J.D(s, "PayorPayment"),
            ["PreviousBalance"] = s == null ? 0 : J.D(s, "PreviousBalance"),
            ["CreditAdjustments"] = s == null ? 0 : (double)J.D(s, "CreditAdjustments"),
            ["PastDue"] = s == null ? 0 : J.D(s, "PreviousBalance") - J.D(s, "PaymentsReceived") - J.D(s, "CreditAdjustments"),
            ["LateFee"] = s == null ? 0 : J.D(s, "LateFee"),
            ["StatementDue"] = due,
            ["AmountDue"] = amountDue,
            ["CurrentBalance"] = balance,
            ["NewMin"] = newMin,
            ["MinPay"] = onPlan ? planMin : due,
            ["ActualPay"] = due,
            ["Diff"] = balance,
            ["NewCharges"] = s == null ? 0 : J.D(s, "StatementAmount"),
            ["DeliveryType"] = J.S(m, "ReceiveMode"),
            ["Status"] = s == null ? "NoStatement" : "Open",
            ["StatementPath"] = "",
            ["lstStatementSummaryDetails"] = list,
            ["CardDetails"] = auto == null ? "" : EndingText(auto),
            ["AutomaticModifiedDate"] = J.S(m, "AutomaticModifiedDate") ?? NoDate,
            ["isError"] = false,
            ["errorBrief"] = "",
        };
    }

    public static string Last4(JsonObject setting) =>
        J.S(setting, "PaymentMethod") == "Card Payment" ? J.S(setting, "Last4") : Tail(J.S(setting, "AccountNumberFull"));

    public static string EndingText(JsonObject setting) =>
        (J.S(setting, "PaymentMethod") == "Card Payment" ? "Card ending in " : "Account ending in ") + Last4(setting);

    public static string Tail(string s) => string.IsNullOrEmpty(s) ? "" : s.Length > 4 ? s[^4..] : s;

    // ---- dates ----
    public static DateTime? ParseDate(string s)
    {
        if (string.IsNullOrWhiteSpace(s)) return null;
        s = s.Trim();
        string[] formats = { "MM/dd/yyyy", "M/d/yyyy", "MM-dd-yyyy", "yyyy-MM-dd", "M/d/yyyy h:mm:ss tt", "MM/dd/yyyy HH:mm:ss" };
        if (DateTime.TryParseExact(s, formats, Inv, DateTimeStyles.None, out var d)) return d.Date;
        return DateTime.TryParse(s, Inv, DateTimeStyles.None, out d) ? d.Date : null;
    }

    public static bool SameDate(string a, string b)
    {
        var x = ParseDate(a); var y = ParseDate(b);
        return x != null && x == y;
    }

    public static string Today => DateTime.Now.ToString("MM/dd/yyyy", Inv);
}

/// <summary>Small helpers over System.Text.Json.Nodes: case-insensitive keys, values read as text.</summary>
public static class J
{
    public static JsonNode Get(JsonObject o, string key)
    {
        if (o == null) return null;
        if (o.TryGetPropertyValue(key, out var v)) return v;
        foreach (var kv in o) if (string.Equals(kv.Key, key, StringComparison.OrdinalIgnoreCase)) return kv.Value;
        return null;
    }

    public static bool Has(JsonObject o, string key) =>
        o != null && o.Any(kv => string.Equals(kv.Key, key, StringComparison.OrdinalIgnoreCase));

    public static string S(JsonObject o, string key) => Text(Get(o, key));

    public static string Text(JsonNode n)
    {
        if (n is not JsonValue v) return n?.ToJsonString();
        if (v.TryGetValue<string>(out var str)) return str;
        if (v.TryGetValue<bool>(out var b)) return b ? "True" : "False";
        if (!v.TryGetValue<JsonElement>(out var e)) return v.ToJsonString(); // numbers set from code
        return e.ValueKind switch
        {
            JsonValueKind.String => e.GetString(),
            JsonValueKind.True => "True",
            JsonValueKind.False => "False",
            JsonValueKind.Null => null,
            JsonValueKind.Number => e.GetRawText(),
            _ => e.GetRawText(),
        };
    }

    public static decimal D(JsonObject o, string key) => Money(S(o, key)) ?? 0;

    public static decimal? Money(string s)
    {
        if (string.IsNullOrWhiteSpace(s)) return null;
        s = s.Replace("$", "").Replace(",", "").Trim();
        return decimal.TryParse(s, NumberStyles.Number, MemberStore.Inv, out var d) ? d : null;
    }

    public static int I(JsonObject o, string key) => int.TryParse(S(o, key), NumberStyles.Integer, MemberStore.Inv, out var i) ? i : 0;
    public static long L(JsonObject o, string key) => long.TryParse(S(o, key), NumberStyles.Integer, MemberStore.Inv, out var i) ? i : 0;
    public static bool True(JsonObject o, string key) => string.Equals(S(o, key), "True", StringComparison.OrdinalIgnoreCase);

    public static IEnumerable<JsonNode> Arr(JsonObject o, string key) => (Get(o, key) as JsonArray) ?? new JsonArray();

    public static JsonArray ArrayOf(JsonObject o, string key)
    {
        if (Get(o, key) is JsonArray a) return a;
        a = new JsonArray(); o[key] = a; return a;
    }

    /// <summary>Parses a request body. Anything that is not a JSON object (empty, "", null) gives an empty object.</summary>
    public static JsonObject Body(string text)
    {
        try { return JsonNode.Parse(string.IsNullOrWhiteSpace(text) ? "{}" : text) as JsonObject ?? new JsonObject(); }
        catch (JsonException) { return new JsonObject(); }
    }

    /// <summary>A flat object whose values are all strings (or null): what the app reads as Dictionary&lt;string,string&gt;.</summary>
    public static JsonObject Flat(params (string Key, object Value)[] pairs)
    {
        var o = new JsonObject();
        foreach (var (k, v) in pairs) o[k] = v == null ? null : JsonValue.Create(Str(v));
        return o;
    }

    public static string Str(object v) => v switch
    {
        null => null,
        bool b => b ? "True" : "False",
        decimal d => d.ToString("0.00", MemberStore.Inv),
        IFormattable f => f.ToString(null, MemberStore.Inv),
        JsonNode n => Text(n),
        _ => v.ToString(),
    };
}
