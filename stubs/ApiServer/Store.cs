// Stand-in for the company's inspection API server: the in-memory store (one per resource), filled from seed.json.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ApiServer;

/// <summary>One resource: its records (kept as the JSON the client sent), the reply's list key, its id member
/// and, where it has them, the key that scopes SyncIds and its nested children.</summary>
sealed class Resource
{
    public readonly string ListKey, IdKey, ScopeKey, ChildrenKey, ChildIdKey;
    public readonly SortedDictionary<int, JsonObject> Items = new();
    public int LastId, LastChildId;

    public Resource(string listKey, string idKey, string scopeKey = null, string childrenKey = null, string childIdKey = null)
    {
        ListKey = listKey; IdKey = idKey; ScopeKey = scopeKey; ChildrenKey = childrenKey; ChildIdKey = childIdKey;
    }
}

sealed class Store
{
    public static readonly JsonNodeOptions Options = new() { PropertyNameCaseInsensitive = true };

    // Element keys that name the record a delete route removes, tried in this order.
    static readonly string[] DeleteKeys = { "PictureId", "InspectionToolId", "ODMId", "UTGInspectionId", "Id" };

    public readonly Dictionary<string, Resource> Resources = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Clients"] = new("Clients", "ClientID"),
        ["Rigs"] = new("Rigs", "RigID"),
        ["Jobs"] = new("Jobs", "JobNo"),
        ["Inspectors"] = new("inspectorList", "InspectorId"),
        ["Locations"] = new("LocationList", "LocationId"),
        ["InternalRigLocations"] = new("InternalRigLocationList", "id"),
        ["ItemTypes"] = new("ItemTypes", "ItemTypeID"),
        ["Manufacturers"] = new("ManufactureList", "ManufactureId"),
        ["ItemTypeManufacturers"] = new("ItemType_M_List", "ItemTypeManufactureId"),
        ["Standards"] = new("Standards", "StandardID"),
        ["PipeDetails"] = new("PipeDetailsList", "PipeDetailId"),
        ["PipeRanges"] = new("PipeRangesList", "PipeRangeId"),
        ["Wells"] = new("WellList", "WellId", "RigId"),
        ["Tools"] = new("PipeInspectionToolList", "InspectionToolId"),
        ["PipeItems"] = new("Pipe_Item_InspectionscsList", "PipeItemInspectionId", "JobNo"),
        ["Utg"] = new("UTG_Item_InspectionsList", "UTGInspectionId", "JobNo", "UTGMeasurements", "UTGMeasurementId"),
        ["Pictures"] = new("UTGItemPictures", "PictureId", "UTGInspectionId"),
        ["OperData"] = new("OperDataList", "OperationalDataId", null, "OperationalDataMeasurement", "ODMId"),
    };

    public readonly Dictionary<int, byte[]> Images = new();
    public JsonArray Users = new(), JobInspectors = new();
    int lastCertId;

    public static Store Load(string path)
    {
        var seed = JsonNode.Parse(File.ReadAllText(path), Options).AsObject();
        var store = new Store();
        store.Users = seed["Users"]?.DeepClone().AsArray() ?? new JsonArray();
        store.JobInspectors = seed["JobInspectors"]?.DeepClone().AsArray() ?? new JsonArray();
        foreach (var (name, r) in store.Resources)
        {
            if (seed[name] is not JsonArray records) continue;
            foreach (var rec in records.OfType<JsonObject>())
            {
                int id = Int(rec[r.IdKey]);
                r.Items[id] = (JsonObject)rec.DeepClone();
                r.LastId = Math.Max(r.LastId, id);
                if (r.ChildrenKey != null && rec[r.ChildrenKey] is JsonArray children)
                    foreach (var c in children) r.LastChildId = Math.Max(r.LastChildId, Int(c?[r.ChildIdKey]));
                if (name == "Utg") store.lastCertId = Math.Max(store.lastCertId, Int(rec["CertId"]));
            }
        }
        return store;
    }

    public static int Int(JsonNode n)
    {
        if (n is not JsonValue v) return 0;
        if (v.TryGetValue(out int i)) return i;
        return v.TryGetValue(out string s) && int.TryParse(s, out i) ? i : 0;
    }

    public static string Text(JsonNode n) =>
        n == null ? null : n.GetValueKind() == JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString();

    /// <summary>The list reply: every stored record that passes the filter, in the client's envelope.</summary>
    public JsonObject List(string name, Func<JsonObject, bool> keep, string baseUrl)
    {
        var r = Resources[name];
        var list = new JsonArray();
        foreach (var rec in r.Items.Values.Where(keep))
        {
            var o = (JsonObject)rec.DeepClone();
            if (name == "Utg")
            {
                var pictures = new JsonArray();
                foreach (var p in Resources["Pictures"].Items.Values.Where(p => Int(p["UTGInspectionId"]) == Int(o["UTGInspectionId"])))
                    pictures.Add(PictureOut(p, baseUrl));
                o["UTGItemPictures"] = pictures;
            }
            list.Add(o);
        }
        return new JsonObject { [r.ListKey] = list, ["TotalRecords"] = list.Count, ["Success"] = true, ["Errors"] = new JsonArray() };
    }

    JsonObject PictureOut(JsonObject p, string baseUrl)
    {
        var o = (JsonObject)p.DeepClone();
        int id = Int(o["PictureId"]);
        if (Images.ContainsKey(id)) o["PicturePath"] = $"{baseUrl}/pictures/{id}";
        o["ImageBase64"] = null;
        return o;
    }

    /// <summary>Inserts or updates each element and replies one {SyncId, EntityId} per element (none for children).
    /// A UTG record keeps the certificate number the store gave it; the number a client sends is not taken.</summary>
    public JsonArray Save(string name, JsonArray elements)
    {
        var r = Resources[name];
        var reply = new JsonArray();
        foreach (var elem in elements.OfType<JsonObject>())
        {
            int id = Int(elem[r.IdKey]);
            if (id <= 0 || !r.Items.TryGetValue(id, out var rec))
            {
                rec = id <= 0 ? FindBySyncId(r, elem) : null;
                if (rec == null)
                {
                    rec = new JsonObject(Options) { [r.IdKey] = ++r.LastId };
                    r.Items[r.LastId] = rec;
                }
                id = Int(rec[r.IdKey]);
            }
            int certId = Int(rec["CertId"]);
            foreach (var (key, value) in elem)
            {
                if (key.Equals(r.IdKey, StringComparison.OrdinalIgnoreCase) || key.Equals(r.ChildrenKey, StringComparison.OrdinalIgnoreCase)
                    || key.Equals("ImageBase64", StringComparison.OrdinalIgnoreCase)
                    || (name == "Utg" && key.Equals("UTGItemPictures", StringComparison.OrdinalIgnoreCase))) continue;
                rec[key] = value?.DeepClone();
            }
            if (r.ChildrenKey != null) SaveChildren(r, rec, elem, id);

            var entry = new JsonObject { ["SyncId"] = int.TryParse(Text(elem["SyncId"]), out int syncId) ? syncId : 0, ["EntityId"] = id };
            if (name == "Utg")
            {
                rec["CertId"] = certId > 0 ? certId : ++lastCertId;
                entry["AutoNumber"] = Int(rec["CertId"]);
            }
            if (name == "Pictures")
            {
                string base64 = Text(elem["ImageBase64"]);
                if (!string.IsNullOrEmpty(base64)) Images[id] = Convert.FromBase64String(base64);
            }
            reply.Add(entry);
        }
        return reply;
    }

    // A record sent with id 0 whose SyncId is already stored (within the same rig or job) is that record.
    static JsonObject FindBySyncId(Resource r, JsonObject elem)
    {
        string syncId = Text(elem["SyncId"]);
        if (string.IsNullOrEmpty(syncId)) return null;
        return r.Items.Values.FirstOrDefault(o => Text(o["SyncId"]) == syncId
            && (r.ScopeKey == null || Int(o[r.ScopeKey]) == Int(elem[r.ScopeKey])));
    }

    // Nested children are upserted by their id (or SyncId when the id is 0; SyncId "0" marks a copy and is none); children not sent are kept.
    static void SaveChildren(Resource r, JsonObject rec, JsonObject elem, int parentId)
    {
        if (rec[r.ChildrenKey] is not JsonArray stored)
        {
            stored = new JsonArray();
            rec[r.ChildrenKey] = stored;
        }
        if (elem[r.ChildrenKey] is not JsonArray incoming) return;
        foreach (var child in incoming.OfType<JsonObject>())
        {
            int childId = Int(child[r.ChildIdKey]);
            string syncId = Text(child["SyncId"]);
            var target = stored.OfType<JsonObject>().FirstOrDefault(o => childId > 0
                ? Int(o[r.ChildIdKey]) == childId
                : !string.IsNullOrEmpty(syncId) && syncId != "0" && Text(o["SyncId"]) == syncId);
            if (target == null)
            {
                target = new JsonObject(Options) { [r.ChildIdKey] = ++r.LastChildId };
                stored.Add(target);
            }
            foreach (var (key, value) in child)
                if (!key.Equals(r.ChildIdKey, StringComparison.OrdinalIgnoreCase)) target[key] = value?.DeepClone();
            target[r.IdKey] = parentId;
        }
    }

    /// <summary>Removes the records (or, with children set, the nested children) the elements name.</summary>
    public void Delete(string name, JsonArray elements, bool children)
    {
        var r = Resources[name];
        foreach (var elem in elements.OfType<JsonObject>())
        {
            int id = DeleteKeys.Select(k => Int(elem[k])).FirstOrDefault(i => i > 0);
            if (id <= 0) continue;
            if (children)
            {
                foreach (var rec in r.Items.Values)
                    if (rec[r.ChildrenKey] is JsonArray list)
                        foreach (var c in list.Where(c => Int(c?[r.ChildIdKey]) == id).ToList()) list.Remove(c);
                continue;
            }
            r.Items.Remove(id);
            if (name == "Pictures") Images.Remove(id);
            if (name == "Utg")
                foreach (var p in Resources["Pictures"].Items.Where(p => Int(p.Value["UTGInspectionId"]) == id).ToList())
                {
                    Resources["Pictures"].Items.Remove(p.Key);
                    Images.Remove(p.Key);
                }
        }
    }
}
