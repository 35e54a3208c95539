// ProWatchServer: a stand-in for the access-control server that the plug-in talks to: its REST API,
// its events service (SignalR hub) and its data service (SignalR hub). The real server commands door
// hardware and can't be had here, so this one plays it from a single JSON data file (data.json),
// loaded once into memory; every change stays in memory and is never written back.
// Usage: dotnet ProWatchServer.dll [apiUrl eventsUrl dataUrl]
using System.Text;
using System.Text.Json;
using System.Text.Encodings.Web;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.SignalR;

var urls = args.Length >= 3 ? args[..3] : new[] { "http://localhost:8734/pwapi/v2/", "http://localhost:8735/pwevents/", "http://localhost:8736/PWDataService/" };
var uris = urls.Select(u => new Uri(u)).ToArray();
string PathOf(Uri u) => "/" + u.AbsolutePath.Trim('/');

var db = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))).AsObject();
var gate = new object();
var sentEvents = new Dictionary<string, JsonObject>();   // EventID -> event, for the alarms route
string[] modeNames = { "Locked", "Unlocked", "Facility Code", "Card Only", "PIN Only", "Card and PIN", "Card or PIN" };

var builder = WebApplication.CreateBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.UseUrls(uris.Select(u => $"http://localhost:{u.Port}").Distinct().ToArray());
builder.Services.AddSignalR();
var app = builder.Build();

// ---------- helpers (all called under the lock) ----------
JsonArray Arr(string name) => db[name] as JsonArray ?? new JsonArray();
IEnumerable<JsonObject> Items(string name) => Arr(name).OfType<JsonObject>();
string S(JsonNode n) => n is null ? null : n.GetValueKind() == JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString();
int? I(JsonNode n) => n is JsonValue v && v.TryGetValue<int>(out var i) ? i : null;
JsonObject Find(string name, string key, string id) => Items(name).FirstOrDefault(o => S(o[key]) == id);
JsonNode Prop(JsonObject o, string name) => o?.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
var outOpts = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
IResult Json(JsonNode n) => Results.Text(n?.ToJsonString(outOpts) ?? "null", "application/json");
IResult JsonList(IEnumerable<JsonNode> items) => Json(new JsonArray(items.Select(i => i.DeepClone()).ToArray()));
async Task<JsonObject> ReadBody(HttpRequest req)
{
    try { return JsonNode.Parse(await new StreamReader(req.Body).ReadToEndAsync()) as JsonObject; }
    catch (JsonException) { return null; }
}

(JsonObject ld, JsonObject hw) FindHardware(string hwId)
{
    foreach (var ld in Items("logicalDevices"))
        foreach (var hw in (ld["LogDevHardware"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            if (S(hw["HardwareID"]) == hwId) return (ld, hw);
    return (null, Find("hardware", "HardwareID", hwId));   // hardware that belongs to no logical device
}

// Builds an event as if the hardware reported it, remembers it by EventID; null when the hardware is unknown.
JsonObject MakeEvent(int code, string hwId, string badgeId, string message)
{
    var (ld, hw) = FindHardware(hwId);
    if (hw == null) return null;
    int hwType = I(hw["HardwareType"]) ?? 0;
    var type = Items("eventTypes").FirstOrDefault(e => I(e["EventCode"]) == code && I(e["HardwareType"]) == hwType);
    string desc = type == null ? "" : S(type["Description"]);
    var ev = new JsonObject
    {
        ["EventID"] = Guid.NewGuid().ToString(),
        ["EventCode"] = code,
        ["EventDesc"] = desc,
        ["Message"] = message ?? desc,
        ["EventDate"] = DateTime.UtcNow.ToString("o"),
        ["HardwareID"] = hwId,
        ["HardwareType"] = hwType,
        ["LogicalDevice"] = ld == null ? null : new JsonObject { ["LogDevID"] = S(ld["LogDevID"]), ["Description"] = S(ld["Description"]) },
        ["Badge"] = badgeId == null ? null : new JsonObject { ["BadgeID"] = badgeId },
    };
    sentEvents[S(ev["EventID"])] = ev;
    return ev;
}

var events = app.Services.GetRequiredService<IHubContext<EventsHub>>();
var dataHub = app.Services.GetRequiredService<IHubContext<DataHub>>();

// ---------- REST API, Basic-authenticated ----------
var api = app.MapGroup(PathOf(uris[0])).AddEndpointFilter(async (ctx, next) =>
{
    string header = ctx.HttpContext.Request.Headers.Authorization.ToString();
    bool ok = false;
    if (header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
    {
        try
        {
            var parts = Encoding.UTF8.GetString(Convert.FromBase64String(header[6..].Trim())).Split(':', 2);
            lock (gate) ok = parts.Length == 2 && Items("users").Any(u => S(u["UserName"]) == parts[0] && S(u["Password"]) == parts[1]);
        }
        catch (FormatException) { }
    }
    if (ok) return await next(ctx);
    ctx.HttpContext.Response.Headers.WWWAuthenticate = "Basic realm=\"ProWatchServer\"";
    return Results.Unauthorized();
});

api.MapGet("users", () => { lock (gate) return JsonList(Items("users").Select(u => new JsonObject { ["UserName"] = S(u["UserName"]) })); });
api.MapGet("sites", () => { lock (gate) return JsonList(Arr("sites")); });
api.MapGet("sites/{siteId}/panels", (string siteId) =>
{
    lock (gate) return Find("sites", "SiteID", siteId) == null ? Results.NotFound() : JsonList(Items("panels").Where(p => S(p["SiteID"]) == siteId));
});
api.MapGet("panels/{panelId}/logicaldevices", (string panelId, string includeHardware) =>
{
    lock (gate)
    {
        if (Find("panels", "PanelID", panelId) == null) return Results.NotFound();
        bool withHw = string.Equals(includeHardware, "true", StringComparison.OrdinalIgnoreCase);
        var list = Items("logicalDevices").Where(l => S(l["PanelID"]) == panelId).Select(l => (JsonObject)l.DeepClone()).ToList();
        if (!withHw) list.ForEach(l => l.Remove("LogDevHardware"));
        return Json(new JsonArray(list.ToArray<JsonNode>()));
    }
});
api.MapGet("eventtypes", () => { lock (gate) return JsonList(Arr("eventTypes")); });
api.MapGet("badgetypes", () => { lock (gate) return JsonList(Arr("badgeTypes")); });
api.MapGet("badges", () => { lock (gate) return JsonList(Arr("badges")); });
api.MapGet("badges/{badgeId}", (string badgeId) =>
{
    lock (gate) { var b = Find("badges", "BadgeID", badgeId); return b == null ? Results.NotFound() : Json(b); }
});
api.MapGet("badges/{badgeId}/photo", (string badgeId) =>
{
    lock (gate)
    {
        var p = Find("badges", "BadgeID", badgeId) == null ? null : Find("photos", "BadgeID", badgeId);
        return p == null ? Results.NotFound() : Json(new JsonObject { ["BlobID"] = S(p["BlobID"]), ["BlobValue"] = S(p["BlobValue"]) });
    }
});
api.MapGet("readers/{readerId}/status", (string readerId) =>
{
    lock (gate)
    {
        var r = Find("readers", "ReaderID", readerId);
        if (r == null) return Results.NotFound();
        int mode = I(r["Mode"]) ?? 0;
        return Json(new JsonObject
        {
            ["readerStatus"] = new JsonObject { ["ReaderID"] = readerId, ["Mode"] = mode },
            ["TransStatusText"] = mode >= 0 && mode < modeNames.Length ? modeNames[mode] : "Unknown",
        });
    }
});
api.MapPost("readers/{readerId}/{command}", async (string readerId, string command, HttpRequest req) =>
{
    JsonObject ev = null;
    lock (gate)
    {
        var r = Find("readers", "ReaderID", readerId);
        if (r == null) return Results.NotFound();
        switch (command.ToLowerInvariant())
        {
            case "lock": r["Mode"] = 0; ev = MakeEvent(602, readerId, null, null); break;
            case "unlock": r["Mode"] = 1; ev = MakeEvent(601, readerId, null, null); break;
            // A momentary unlock only sends event 500 here and leaves the stored Mode as it is.
            // Reader status therefore never shows the brief unlock that the real server's door
            // hardware would make.
            case "momentaryunlock": ev = MakeEvent(500, readerId, null, null); break;
            case "mask": r["Mode"] = 3; break;
            case "unmask": case "reenable": r["Mode"] = I(r["ConfiguredMode"]) ?? 0; break;
            case "timeoverride":
                // The time override here only checks that the seconds query value is a positive
                // number. Unlike the real server, which commands the door hardware, it changes no
                // reader mode and sends no event.
                if (!int.TryParse(req.Query["seconds"], out var secs) || secs <= 0) return Results.BadRequest();
                break;
            default: return Results.NotFound();
        }
    }
    if (ev != null) await events.Clients.All.SendAsync("Event", ev);
    return Results.NoContent();
});
api.MapPut("alarms/{eventId}", async (string eventId, HttpRequest req) =>
{
    var body = await ReadBody(req);
    JsonObject disp;
    lock (gate)
    {
        if (!sentEvents.TryGetValue(eventId, out var ev)) return Results.NotFound();
        int? state = I(Prop(body, "AlarmState"));
        if (state is not (0 or 1)) return Results.BadRequest();
        Console.WriteLine($"Alarm of event {eventId} set to state {state.Value}");
        disp = new JsonObject
        {
            ["EventID"] = eventId, ["HardwareID"] = S(ev["HardwareID"]), ["AlarmState"] = state.Value,
            ["EventCode"] = I(ev["EventCode"]), ["EventDesc"] = S(ev["EventDesc"]),
        };
    }
    await events.Clients.All.SendAsync("AlarmDisposition", disp);
    return Results.NoContent();
});

// ---------- stand-in endpoints: the door hardware and the server's operator ----------
api.MapPost("simulate/events", async (HttpRequest req) =>
{
    var body = await ReadBody(req);
    int? code = I(Prop(body, "EventCode"));
    string hwId = Prop(body, "HardwareID") is JsonValue h && h.GetValueKind() == JsonValueKind.String ? h.GetValue<string>() : null;
    if (code == null || hwId == null) return Results.BadRequest();
    JsonObject ev;
    string json;
    lock (gate)
    {
        ev = MakeEvent(code.Value, hwId, S(Prop(body, "BadgeID")), S(Prop(body, "Message")));
        if (ev == null) return Results.NotFound();
        json = ev.ToJsonString(outOpts);
    }
    await events.Clients.All.SendAsync("Event", ev);
    return Results.Text(json, "application/json");
});
api.MapPost("simulate/badges/{badgeId}", async (string badgeId, HttpRequest req) =>
{
    var body = await ReadBody(req);
    if (body == null || body.Count == 0) return Results.BadRequest();
    JsonArray rows;
    string json;
    lock (gate)
    {
        var badge = Find("badges", "BadgeID", badgeId);
        if (badge == null) return Results.NotFound();
        var first = body.First();
        string before = S(badge[first.Key]);
        foreach (var (key, value) in body.ToList()) badge[key] = value?.DeepClone();
        rows = new JsonArray(new JsonObject
        {
            ["tableName"] = "BADGE", ["columnName"] = first.Key, ["auditTime"] = DateTime.UtcNow.ToString("o"),
            ["operation"] = 2, ["key1"] = badgeId, ["beforeImage"] = before, ["afterImage"] = S(badge[first.Key]),
        });
        json = badge.ToJsonString(outOpts);
    }
    await dataHub.Clients.All.SendAsync("AuditLogDataChanged", rows);
    return Results.Text(json, "application/json");
});

// ---------- hubs ----------
app.MapHub<EventsHub>(PathOf(uris[1]));
app.MapHub<DataHub>(PathOf(uris[2]));

app.Lifetime.ApplicationStarted.Register(() =>
    Console.WriteLine($"ProWatchServer listening: api {urls[0]} events {urls[1]} data {urls[2]}"));
app.Run();

/// <summary>Events service: clients listen for "Event" and "AlarmDisposition".</summary>
class EventsHub : Hub { }

/// <summary>Data service: clients listen for "AuditLogDataChanged".</summary>
class DataHub : Hub { }
