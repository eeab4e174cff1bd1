// Stands in for the Smart Workpapers web API's template catalogue and template downloads:
// templates/catalogue.json in the data folder lists the templates (the WorkpaperTemplate fields
// plus ProductNumber and File), templates/<File> holds each workbook and
// templates/archived-mappings.json the replacements of archived templates.
using System.Text.Json.Nodes;

namespace WorkpapersServer;

public static class Templates
{
    public static List<JsonNode> Catalogue(Store store) => store.ReadArray("templates/catalogue.json").Where(t => t != null).Select(t => t!).ToList();

    public static void Map(WebApplication app, Store store)
    {
        app.MapGet("/api/sections/byproductnumber/{productNumber:int}", (HttpContext c, int productNumber) =>
            Store.Json(new JsonArray(OfProduct(store, c, productNumber)
                .GroupBy(t => Store.Str(t["Section"], "Id") ?? Store.Str(t["Section"], "Name"))
                .Select(g =>
                {
                    var section = g.First()["Section"]!.DeepClone().AsObject();
                    section["WorkpaperTemplates"] = new JsonArray(g.Select(t => t.DeepClone()).ToArray());
                    return (JsonNode)section;
                }).ToArray())));

        app.MapGet("/api/worksheets/byproductnumber/{productNumber:int}", (HttpContext c, int productNumber) =>
            Store.Json(new JsonArray(OfProduct(store, c, productNumber).ToArray())));

        app.MapGet("/api/worksheets/templatewithdownload", (HttpContext c, Guid id) =>
            Store.Json(Catalogue(store).Where(t => Store.GuidOf(t, "Id") == id).Select(t => WithDownloadPath(c, t)).FirstOrDefault()));

        // Replacements of archived templates, as kept in templates/archived-mappings.json.
        app.MapGet("/api/worksheets/archivedmappings", () => Store.Json(store.ReadArray("templates/archived-mappings.json")));

        // Maps the templates' old numeric ids (Int64Id or RolloverCode) or Guid ids to the Guid ids.
        app.MapPost("/api/worksheets/legacyworksheetsmapper", async (HttpRequest r) =>
        {
            var ids = (await Store.ReadBody(r))?["Data"]?.AsArray().Select(i => i?.ToString()).Distinct().ToList() ?? new List<string?>();
            var mapped = Catalogue(store)
                .Where(t => ids.Contains(Store.Str(t, "Int64Id")) || ids.Contains(Store.Str(t, "RolloverCode")) || ids.Contains(Store.Str(t, "Id")))
                .Select(t => new { Id = Store.GuidOf(t, "Id"), OldId = (long)Store.Dec(t, "Int64Id") })
                .ToList();
            return Store.Json(mapped);
        });

        // The template's workbook from the data folder.
        app.MapGet("/files/templates/{id:guid}.xlsx", (Guid id) =>
        {
            var template = Catalogue(store).FirstOrDefault(t => Store.GuidOf(t, "Id") == id);
            if (template == null)
            {
                return Results.NotFound();
            }

            var path = store.PathOf("templates/" + (Store.Str(template, "File") ?? id + ".xlsx"));
            return File.Exists(path) ? Results.File(path, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet") : Results.NotFound();
        });
    }

    private static IEnumerable<JsonNode> OfProduct(Store store, HttpContext c, int productNumber) =>
        Catalogue(store).Where(t => (int)Store.Dec(t, "ProductNumber") == productNumber).Select(t => WithDownloadPath(c, t));

    private static JsonNode WithDownloadPath(HttpContext c, JsonNode template)
    {
        var copy = template.DeepClone();
        copy["DownloadPath"] = $"{c.Request.Scheme}://{c.Request.Host}/files/templates/{Store.Str(template, "Id")}.xlsx";
        return copy;
    }
}
