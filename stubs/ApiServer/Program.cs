// Stand-in for the company's inspection API server (the real one is not available here). It serves only the
// routes the VelteVel client calls, from an in-memory store filled from seed.json; nothing is written to disk.
// Start: dotnet run --project stubs/ApiServer --urls http://127.0.0.1:5000
using System.Text.Json.Nodes;
using ApiServer;
using static ApiServer.Store;

// Builds a minimal web app whose handlers share one Store and lock it while reading or changing
// it. The JSON options keep property names as declared and match them case-insensitively. List
// routes filter the stored records by a query parameter or by the clients assigned to the userId
// user. Save and delete routes take the single array in the body and pass it to Store.Save or
// Store.Delete. A body with no array gets a 400. Picture bytes are served by id, with a content
// type chosen from the extension of the stored file name.
var builder = WebApplication.CreateBuilder(args);
builder.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = null); // several base64 images per body
builder.Services.ConfigureHttpJsonOptions(o =>
{
    o.SerializerOptions.PropertyNamingPolicy = null;
    o.SerializerOptions.PropertyNameCaseInsensitive = true;
});
var app = builder.Build();
var store = Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));

static async Task<JsonObject> ReadBody(HttpRequest req) =>
    await JsonNode.ParseAsync(req.Body, Options) as JsonObject;

// Save and delete bodies carry one array under a name that varies by call site: take the only array member.
static JsonArray OnlyArray(JsonObject body) =>
    body?.Select(p => p.Value).OfType<JsonArray>().FirstOrDefault();

static string BaseUrl(HttpRequest req) => $"{req.Scheme}://{req.Host}";

static Func<JsonObject, bool> ByQuery(HttpRequest req, string param, string member) =>
    rec => !req.Query.ContainsKey(param) || (int.TryParse(req.Query[param], out int v) && Int(rec[member]) == v);

// --- Authentication ---------------------------------------------------------------------------------------

app.MapPost("/api/authentication/ValidateUser", async (HttpRequest req) =>
{
    var body = await ReadBody(req);
    JsonObject user;
    lock (store)
        user = store.Users.OfType<JsonObject>().FirstOrDefault(u =>
            string.Equals(Text(u["username"]), Text(body?["username"]), StringComparison.OrdinalIgnoreCase)
            && Text(u["password"]) == Text(body?["password"]));
    if (user == null) return Results.Json(new { Success = "false", UserRoles = new JsonArray() });
    return Results.Json(new
    {
        Success = "true",
        id = Text(user["id"]),
        username = Text(user["username"]),
        email = Text(user["email"]),
        inspectorId = Text(user["inspectorId"]),
        isInspector = Text(user["isInspector"]),
        UserRoles = user["UserRoles"].DeepClone(),
    });
});

// --- Lists (GET) ------------------------------------------------------------------------------------------

void MapList(string route, string name, Func<HttpRequest, Func<JsonObject, bool>> filter = null) =>
    app.MapGet(route, (HttpRequest req) =>
    {
        lock (store) return Results.Json(store.List(name, filter?.Invoke(req) ?? (_ => true), BaseUrl(req)));
    });

// Clients, rigs and jobs are those of the clients the user (userId = ValidateUser's id) is assigned to.
HashSet<int> UserClientIds(HttpRequest req) =>
    store.Users.OfType<JsonObject>().Where(u => Text(u["id"]) == req.Query["userId"].ToString())
        .SelectMany(u => u["ClientIds"]?.AsArray() ?? new JsonArray()).Select(Int).ToHashSet();
HashSet<int> UserRigIds(HttpRequest req)
{
    var clients = UserClientIds(req);
    return store.Resources["Rigs"].Items.Values.Where(r => clients.Contains(Int(r["ClientID"]))).Select(r => Int(r["RigID"])).ToHashSet();
}

MapList("/api/clients/getClients", "Clients", req => { var ids = UserClientIds(req); return c => ids.Contains(Int(c["ClientID"])); });
MapList("/api/rigs/getRigs", "Rigs", req => { var ids = UserClientIds(req); return r => ids.Contains(Int(r["ClientID"])); });
MapList("/api/jobs/getActiveJobs", "Jobs", req => { var ids = UserRigIds(req); return j => ids.Contains(Int(j["RigID"])); });
MapList("/api/insepector/getInspector", "Inspectors", req =>
{
    var ids = store.JobInspectors.OfType<JsonObject>().Where(l => ByQuery(req, "JobNo", "JobNo")(l))
        .Select(l => Int(l["InspectorId"])).ToHashSet();
    return i => ids.Contains(Int(i["InspectorId"]));
});
MapList("/api/locations/getLocations", "Locations", req => ByQuery(req, "rigId", "RigId"));
MapList("/api/locations/getAllInternalRigLocations", "InternalRigLocations");
MapList("/api/ItemTypes/GetItemTypes", "ItemTypes");
MapList("/api/manufacturer/getManufacturer", "Manufacturers");
MapList("/api/itemTypeManufacturer/getAllItemTypesManufacturer", "ItemTypeManufacturers");
MapList("/api/Standards/GetStandards", "Standards");
MapList("/api/PipeDetails/getPipeDetailsForMobile", "PipeDetails");
MapList("/api/PipeRanges/getpipeRangesForMobile", "PipeRanges");
MapList("/api/Well/getwellForMobile", "Wells", req => ByQuery(req, "rigId", "RigId"));
MapList("/api/PipeInspectionTools/GetPipeInspectionToolsForMobile", "Tools");
MapList("/api/PipeItemInspections/getPipeItemInspectionsForMobile", "PipeItems", req => ByQuery(req, "jobNo", "JobNo"));
MapList("/api/UTGItemInspections/getUTGItemInspections", "Utg", req => ByQuery(req, "jobNo", "JobNo"));
MapList("/api/OperData/GetOperData", "OperData");

// --- Saves (POST) -----------------------------------------------------------------------------------------

void MapSave(string route, string name) =>
    app.MapPost(route, async (HttpRequest req) =>
    {
        var elements = OnlyArray(await ReadBody(req));
        if (elements == null) return Results.BadRequest();
        lock (store) return Results.Json(store.Save(name, elements));
    });

MapSave("/api/Well/saveWellForMobile", "Wells");
MapSave("/api/PipeInspectionTools/SavePipeInspectionToolsForMobile", "Tools");
MapSave("/api/PipeItemInspections/savePipeItemInspectionsForMobile", "PipeItems");
MapSave("/api/UTGItemInspections/saveUTGItemInspections", "Utg");
MapSave("/api/UTGItemPictures/saveUTG_itemPictures", "Pictures");
MapSave("/api/OperData/SaveOperData", "OperData");

// --- Deletes (POST) ---------------------------------------------------------------------------------------

void MapDelete(string route, string name, bool children = false) =>
    app.MapPost(route, async (HttpRequest req) =>
    {
        var elements = OnlyArray(await ReadBody(req));
        if (elements == null) return Results.BadRequest();
        lock (store) store.Delete(name, elements, children);
        return Results.Ok();
    });

MapDelete("/api/Well/deleteWellForMobile", "Wells");
MapDelete("/api/PipeInspectionTools/deletePipeInspectionToolsForMobile", "Tools");
MapDelete("/api/PipeItemInspections/deletepipeItemInspections", "PipeItems");
MapDelete("/api/UTGItemInspections/deleteUTGItemInspections", "Utg");
MapDelete("/api/UTGItemInspections/deleteUTGMeasurement", "Utg", children: true);
// Routing ignores case, so this one route also answers the client's /api/UTGItemPictures/DeleteUTGItemImage.
MapDelete("/api/UTGItemPictures/deleteUTGItemImage", "Pictures");
MapDelete("/api/UTGItemPictures/softDeleteUTGItemImage", "Pictures");
MapDelete("/api/OperData/deleteOperData", "OperData");
MapDelete("/api/OperData/deleteOperDataMeasurement", "OperData", children: true);

// --- Picture files (the absolute PicturePath the UTG list hands out) --------------------------------------

app.MapGet("/pictures/{id:int}", (int id) =>
{
    byte[] bytes;
    string name;
    lock (store)
    {
        if (!store.Images.TryGetValue(id, out bytes)) return Results.NotFound();
        name = Text(store.Resources["Pictures"].Items[id]["Picture"]) ?? "";
    }
    string type = Path.GetExtension(name).ToLowerInvariant() switch
    {
        ".png" => "image/png",
        ".jpg" or ".jpeg" => "image/jpeg",
        ".bmp" => "image/bmp",
        ".gif" => "image/gif",
        _ => "application/octet-stream",
    };
    return Results.Bytes(bytes, type);
});

app.Run();
