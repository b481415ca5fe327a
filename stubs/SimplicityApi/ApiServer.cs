// Stand-in for the Simplicity web service: the host, routing, bearer tokens and document downloads.
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SimplicityApi;

/// <summary>One API call: the parsed body, the signed-in member (null on public calls) and the store.</summary>
public sealed class Call
{
    public HttpRequest Request { get; init; }
    public JsonObject Body { get; init; }
    public JsonObject Member { get; init; }
    public MemberStore Store { get; init; }
    public string S(string key) => J.S(Body, key);
    public int Rid => J.I(Member, "InsuredRid");
    public string BaseUrl => $"{Request.Scheme}://{Request.Host}";
    public string DocumentUrl(string title, List<string> lines) => BaseUrl + "/docs/" + Store.AddDocument(title, lines) + ".pdf";
}

public delegate JsonNode Handler(Call call);

public static class ApiServer
{
    /// <summary>"Controller/Action" → (callable before sign-in?, handler). The first path segment ({api}) and the host are ignored.</summary>
    static readonly Dictionary<string, (bool Public, Handler Run)> Routes = new(StringComparer.OrdinalIgnoreCase);

    static ApiServer()
    {
        AccountHandlers.Map(Routes);
        HomeHandlers.Map(Routes);
        PaymentHandlers.Map(Routes);
    }

    public static WebApplication Create(string[] args, string dataFile = null, string outboxDir = null)
    {
        var builder = WebApplication.CreateBuilder(args ?? Array.Empty<string>());
        if (string.IsNullOrEmpty(builder.Configuration["urls"]) && string.IsNullOrEmpty(builder.Configuration["ASPNETCORE_URLS"]))
            builder.WebHost.UseUrls("http://127.0.0.1:5080");
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);

        dataFile ??= new[] { Path.Combine(builder.Environment.ContentRootPath, "data.json"), Path.Combine(AppContext.BaseDirectory, "data.json") }
            .FirstOrDefault(File.Exists) ?? Path.Combine(AppContext.BaseDirectory, "data.json");
        var store = new MemberStore(dataFile, outboxDir);
        builder.Services.AddSingleton(store);

        var app = builder.Build();

        app.Use(async (ctx, next) =>
        {
            await next();
            Console.WriteLine($"{ctx.Request.Method} {ctx.Request.Path} -> {ctx.Response.StatusCode}");
        });

        app.MapPost("/{api}/token", (HttpRequest req) => Token(req, store));
        app.MapPost("/{api}/api/{controller}/{action}", (HttpRequest req, string controller, string action) => Dispatch(req, store, controller, action));

        app.MapGet("/docs/terms/{name}.pdf", (string name) =>
            AccountHandlers.TermsTitle(name) is string t
                ? Results.File(Pdf.Page(t, AccountHandlers.TermsLines(t)), "application/pdf")
                : Results.NotFound());
        app.MapGet("/docs/{id}.pdf", (string id) =>
        {
            byte[] pdf; lock (store.Sync) pdf = store.Document(id);
            return pdf == null ? Results.NotFound() : Results.File(pdf, "application/pdf");
        });
        return app;
    }

    static async Task<IResult> Token(HttpRequest req, MemberStore store)
    {
        string user, password, grant;
        if (req.HasFormContentType)
        {
            var f = await req.ReadFormAsync();
            user = f["username"]; password = f["password"]; grant = f["grant_type"];
        }
        else
        {
            var b = J.Body(await new StreamReader(req.Body, Encoding.UTF8).ReadToEndAsync());
            user = J.S(b, "username") ?? J.S(b, "UserName"); password = J.S(b, "password") ?? J.S(b, "UserPassword");
            grant = J.S(b, "grant_type") ?? "password";
        }
        lock (store.Sync)
        {
            var token = grant == "password" ? AccountHandlers.IssueToken(store, user, password) : null;
            if (token == null) return Results.Json(new { error = "invalid_grant", error_description = "The user name or password is incorrect." }, statusCode: 400);
            return Text(new JsonObject { ["access_token"] = token, ["token_type"] = "bearer", ["expires_in"] = "86399", ["userName"] = user.Trim() });
        }
    }

    static async Task<IResult> Dispatch(HttpRequest req, MemberStore store, string controller, string action)
    {
        var key = controller + "/" + action;
        if (!Routes.TryGetValue(key, out var route)) return Results.NotFound();
        var body = J.Body(await new StreamReader(req.Body, Encoding.UTF8).ReadToEndAsync());
        lock (store.Sync)
        {
            JsonObject member = null;
            if (!route.Public)
            {
                member = store.MemberForToken(BearerToken(req));
                if (member == null) return Results.StatusCode(401);
                // A body naming another member (a stale token of an earlier session) is not this session.
                var rid = J.S(body, "InsuredRid");
                if (int.TryParse(rid, out var r) && r != 0 && r != J.I(member, "InsuredRid")) return Results.StatusCode(401);
            }
            var result = route.Run(new Call { Request = req, Body = body, Member = member, Store = store });
            return Text(result);
        }
    }

    static string BearerToken(HttpRequest req)
    {
        var h = req.Headers.Authorization.ToString();
        if (!h.StartsWith("Bearer", StringComparison.OrdinalIgnoreCase)) return null;
        var t = h.Substring(6).Trim();
        return t.Length == 0 ? null : t;
    }

    static IResult Text(JsonNode node) => Results.Text(node?.ToJsonString() ?? "null", "application/json; charset=utf-8");
}
