// Stands in for the add-in's update server: updates/<track>/track.json (Version, File, RunParams)
// and the installer file beside it, in the data folder. An installer is published by POSTing it to
// /files/updates/<track>/<file>?version=...; /files/workpapers-version.json lists every track.
using System.Text.Json.Nodes;

namespace WorkpapersServer;

public static class Updates
{
    public static void Map(WebApplication app, Store store)
    {
        app.MapGet("/files/workpapers-version.json", (HttpContext c) =>
        {
            var tracks = new JsonObject();
            var root = store.PathOf("updates");
            foreach (var folder in Directory.Exists(root) ? Directory.GetDirectories(root) : Array.Empty<string>())
            {
                var name = Path.GetFileName(folder);
                var track = store.Read($"updates/{name}/track.json");
                if (track == null)
                {
                    continue;
                }

                tracks[name] = new JsonObject
                {
                    ["Version"] = Store.Str(track, "Version"),
                    ["Url"] = $"{c.Request.Scheme}://{c.Request.Host}/files/updates/{name}/{Uri.EscapeDataString(Store.Str(track, "File") ?? string.Empty)}",
                    ["RunParams"] = Store.Str(track, "RunParams")
                };
            }

            return Store.Json(tracks);
        });

        app.MapGet("/files/updates/{track}/{file}", (string track, string file) =>
        {
            var path = store.PathOf($"updates/{Path.GetFileName(track)}/{Path.GetFileName(file)}");
            return File.Exists(path) ? Results.File(path, "application/octet-stream", file) : Results.NotFound();
        });

        app.MapPost("/files/updates/{track}/{file}", async (HttpRequest r, string track, string file, string version, string? runParams) =>
        {
            if (!Version.TryParse(version, out _))
            {
                return Results.BadRequest("version must be a version number such as 1.2.3.4");
            }

            track = Path.GetFileName(track);
            file = Path.GetFileName(file);
            Directory.CreateDirectory(store.PathOf($"updates/{track}"));
            await using (var output = File.Create(store.PathOf($"updates/{track}/{file}")))
            {
                await r.Body.CopyToAsync(output);
            }

            store.Write($"updates/{track}/track.json", new JsonObject { ["Version"] = version, ["File"] = file, ["RunParams"] = runParams });
            return Results.NoContent();
        });
    }
}
