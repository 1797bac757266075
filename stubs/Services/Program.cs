// Stand-in for the maker's sign-in (auth, warden), account (citadel) and meetings services, which can't be reached
// from here: one small server on 127.0.0.1:443 for all their hosts. Sessions and meetings live in memory.
// Options: --user EMAIL (whom the sign-in page signs in; the directory's first user by default),
// --next-version X.Y.Z (the version the update check offers), --port N.
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Text.Json.Nodes;

var options = args.Select((a, i) => (a, i)).Where(p => p.a.StartsWith("--") && p.i + 1 < args.Length).ToDictionary(p => p.a[2..], p => args[p.i + 1]);
var directory = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "directory.json"))).AsArray().Select(u => u.AsObject()).ToList();
var signInUser = options.TryGetValue("user", out var u0) ? directory.First(u => (string)u["email"] == u0) : directory[0];
options.TryGetValue("next-version", out var nextVersion);
var certDir = options.TryGetValue("certs", out var c0) ? c0 : Path.Combine(AppContext.BaseDirectory, "../../../../../.certs");

var oneTimeTokens = new ConcurrentDictionary<string, JsonObject>();
var sessions = new ConcurrentDictionary<string, JsonObject>();
var meetings = new ConcurrentDictionary<int, JsonObject>();
var nextMeetingId = 700100;
var nextDeviceId = 9000;

var builder = WebApplication.CreateBuilder();
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, int.Parse(options.GetValueOrDefault("port", "443")), l =>
    l.UseHttps(X509Certificate2.CreateFromPemFile(Path.Combine(certDir, "server.crt"), Path.Combine(certDir, "server.key")))));
var app = builder.Build();

// One line a request: method, host and path, status, and the user or meeting it concerns.
app.Use(async (ctx, next) =>
{
    await next();
    Console.WriteLine($"{ctx.Request.Method} {ctx.Request.Host.Host}{ctx.Request.Path} {ctx.Response.StatusCode} {ctx.Items["about"]}");
});

string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

JsonObject Caller(HttpContext ctx)
{
    var header = ctx.Request.Headers.Authorization.ToString();
    var user = header.StartsWith("Bearer ") && sessions.TryGetValue(header[7..], out var found) ? found : null;
    ctx.Items["about"] = user == null ? "no valid session" : (string)user["email"];
    return user;
}

string Utc(DateTime t) => t.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);

// Applies a meeting form body (CreateMeeting or PatchMeeting): only the fields sent change.
void Apply(JsonObject meeting, IFormCollection form)
{
    foreach (var name in new[] { "subject", "mode", "password", "invitation_message" })
        if (form.ContainsKey(name)) meeting[name] = (string)form[name];
    foreach (var name in new[] { "start_time", "end_time" })
        if (form.ContainsKey(name)) meeting[name] = Utc(DateTime.Parse(form[name], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal));
    foreach (var name in new[] { "display_toll_free", "auto_record", "enable_chimes", "auto_accept", "mute_on_entry", "viewable" })
        if (form.ContainsKey(name)) meeting[name] = (string)form[name] == "1";
    if (form.ContainsKey("emails")) meeting["invitees"] = new JsonArray(((string)form["emails"]).Split(',', StringSplitOptions.RemoveEmptyEntries).Select(e => (JsonNode)e.Trim()).ToArray());
}

IResult Meeting(HttpContext ctx, JsonObject meeting)
{
    ctx.Items["about"] += $" meeting {meeting["id"]}";
    return Results.Text(meeting.ToJsonString(), "application/json");
}

// auth: signs in the chosen user (or the one a login_hint names) and sends the browser back to the add-in's redirect with a one-time token.
app.MapGet("/", (HttpContext ctx, string redirectUri, string login_hint) =>
{
    var token = NewToken();
    var user = directory.FirstOrDefault(u => (string)u["email"] == login_hint) ?? signInUser;
    oneTimeTokens[token] = user;
    ctx.Items["about"] = (string)user["email"];
    return Results.Redirect($"{redirectUri}{(redirectUri.Contains('?') ? '&' : '?')}token={token}");
}).RequireHost("auth.platform.example");

app.MapGet("/Views/Landing.html", () => Results.Text("<html><body>You are signed in to Quabenor. You can close this window.</body></html>", "text/html"))
   .RequireHost("outlookweb.webconf.example", "intgoutlookweb.webconf.example", "mainoutlookweb.webconf.example");

// warden: the one-time token for a session token.
app.MapPost("/api/v1/tokens/current/exchange", (HttpContext ctx) =>
{
    var header = ctx.Request.Headers.Authorization.ToString();
    if (!header.StartsWith("Bearer ") || !oneTimeTokens.TryRemove(header[7..], out var user)) return Results.Unauthorized();
    var session = NewToken();
    sessions[session] = user;
    ctx.Items["about"] = (string)user["email"];
    return Results.Json(new { data = new { entity = new { origin = new { id = (string)user["email"] }, fullName = (string)user["fullName"] }, grant = new { token = session } } });
}).RequireHost("warden.platform.example");

// citadel: devices, their options (entitlements, service URLs) and the add-in's next version.
app.MapPost("/users/me/devices", (HttpContext ctx) =>
    Caller(ctx) == null ? Results.Unauthorized() : Results.Json(new { data = new { deviceId = Interlocked.Increment(ref nextDeviceId) } }))
   .RequireHost("citadel.platform.example");

app.MapGet("/users/me/devices/{id}/options", (HttpContext ctx, long id) =>
{
    var user = Caller(ctx);
    if (user == null) return Results.Unauthorized();
    var entitlements = user["entitlements"].AsArray().Select((e, i) => new { id = i + 1, code = (string)e });
    return Results.Json(new { data = new { entitlements, featureFlags = new { baseUrls = new { goapi = "https://api.meetings.example", ucapi = "https://producapi.meetings.example/" } } } });
}).RequireHost("citadel.platform.example");

app.MapGet("/applications/fuzeoutlook/windows/versions/{version}/next", (HttpContext ctx, string version) =>
{
    int[] Parts(string v) => v.Split('.').Select(p => int.Parse(p, CultureInfo.InvariantCulture)).ToArray();
    ctx.Items["about"] = $"asked {version}, offering {nextVersion ?? "none"}";
    if (nextVersion == null || !Parts(nextVersion).Zip(Parts(version)).Select(p => p.First.CompareTo(p.Second)).SkipWhile(d => d == 0).FirstOrDefault().Equals(1))
        return Results.NoContent();
    var file = nextVersion.Replace('.', '_');
    return Results.Json(new { data = new { name = "fuzeoutlook", platform = "windows", version = nextVersion, productVersion = nextVersion,
        binaries = new { installer = $"https://citadel.platform.example/downloads/OutlookInstallerPerUser-{file}.exe",
                         perMachineInstaller = $"https://citadel.platform.example/downloads/OutlookInstallerPerMachine-{file}.exe" } } });
}).RequireHost("citadel.platform.example");

// Every download answers with one short text line naming the file, not with an installer program.
app.MapGet("/downloads/{name}", (string name) => Results.Bytes(System.Text.Encoding.UTF8.GetBytes($"installer {name}\n"), "application/octet-stream"))
   .RequireHost("citadel.platform.example");

// meetings API: every call needs a valid session.
var api = app.MapGroup("").RequireHost("api.meetings.example");

api.MapPost("/v2/meetings", async (HttpContext ctx) =>
{
    var user = Caller(ctx);
    if (user == null) return Results.Unauthorized();
    var id = Interlocked.Increment(ref nextMeetingId);
    var meeting = new JsonObject
    {
        ["id"] = id, ["user_id"] = (long)user["accountNumber"], ["subject"] = "", ["mode"] = "O",
        ["start_time"] = Utc(DateTime.UtcNow), ["end_time"] = Utc(DateTime.UtcNow.AddMinutes(30)),
        ["display_toll_free"] = false, ["auto_record"] = false, ["enable_chimes"] = false, ["auto_accept"] = false,
        ["mute_on_entry"] = false, ["invitees"] = new JsonArray(), ["access_url"] = $"https://meet.example/{id}",
    };
    Apply(meeting, await ctx.Request.ReadFormAsync());
    meeting["invite_template"] = new JsonObject { ["text/plain"] = $"{user["fullName"]} is inviting you to a Quabenor meeting.\nJoin: https://meet.example/{id}\nMeeting ID: {id}" };
    meetings[id] = meeting;
    return Meeting(ctx, meeting);
});

api.MapGet("/v2/meetings/{id:int}", (HttpContext ctx, int id) =>
    Caller(ctx) == null ? Results.Unauthorized() : meetings.TryGetValue(id, out var meeting) ? Meeting(ctx, meeting) : Results.NotFound());

api.MapMethods("/v2/meetings/{id:int}", new[] { "PATCH" }, async (HttpContext ctx, int id) =>
{
    if (Caller(ctx) == null) return Results.Unauthorized();
    if (!meetings.TryGetValue(id, out var meeting)) return Results.NotFound();
    var changed = (JsonObject)meeting.DeepClone();
    Apply(changed, await ctx.Request.ReadFormAsync());
    if (DateTime.Parse((string)changed["end_time"]) <= DateTime.Parse((string)changed["start_time"]))
        return Results.BadRequest(new { error = "end_time must be after start_time" });
    meetings[id] = changed;
    return Meeting(ctx, changed);
});

api.MapGet("/v2/meetings", (HttpContext ctx, DateTime after, DateTime before) =>
{
    var user = Caller(ctx);
    if (user == null) return Results.Unauthorized();
    var list = meetings.Values.Where(m => (long)m["user_id"] == (long)user["accountNumber"]
        && DateTime.Parse((string)m["start_time"]).ToUniversalTime() < before.ToUniversalTime()
        && DateTime.Parse((string)m["end_time"]).ToUniversalTime() > after.ToUniversalTime()).OrderBy(m => (int)m["id"]).ToList();
    ctx.Items["about"] += $" {list.Count} meeting(s)";
    return Results.Text(new JsonArray(list.Select(m => m.DeepClone()).ToArray()).ToJsonString(), "application/json");
});

api.MapGet("/v1/users/me", (HttpContext ctx) =>
{
    var user = Caller(ctx);
    return user == null ? Results.Unauthorized()
        : Results.Json(new { account_number = (long)user["accountNumber"], username = (string)user["email"], capabilities = user["capabilities"] });
});

api.MapPost("/v2/logs", async (HttpContext ctx) =>
{
    if (Caller(ctx) == null) return Results.Unauthorized();
    var body = JsonNode.Parse(await new StreamReader(ctx.Request.Body).ReadToEndAsync());
    ctx.Items["about"] += $" {body?["Events"]?.AsArray().Count ?? 0} event(s)";
    return Results.Ok();
});

app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine($"services: listening on 127.0.0.1:{options.GetValueOrDefault("port", "443")}, sign-in as {signInUser["email"]}, next version {nextVersion ?? "none"}"));
app.Run();
