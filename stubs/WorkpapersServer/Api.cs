// Stands in for the Smart Workpapers web API's licensing, workpaper, workpaper item, user and
// auto-insert paths. What the add-in sends is stored as sent under store/ in the data folder.
using System.Text.Json.Nodes;

namespace WorkpapersServer;

public static class Api
{
    private const string Workpapers = "store/workpapers";
    private const string Items = "store/workpaperitems";
    private const int Resolved = 4;

    public static void Map(WebApplication app, Store store)
    {
        // Licensing always refuses: this server never licenses the add-in.
        app.MapGet("/api/licensing", (HttpContext c) => Refuse(store, c, 0));
        app.MapGet("/api/licensing/{productNumber:int}", (HttpContext c, int productNumber) => Refuse(store, c, productNumber));

        app.MapGet("/api/users", (bool? filterByPartner, bool? filterByManager) => Users.List(store, filterByPartner, filterByManager));

        app.MapPost("/api/workpapers", async (HttpRequest r) =>
        {
            var workpaper = (await Store.ReadBody(r))!.AsObject();
            var id = Store.GuidOf(workpaper, "Id");
            id = id == Guid.Empty ? Guid.NewGuid() : id;
            workpaper["Id"] = id;
            workpaper["CreatedDate"] = DateTime.UtcNow;
            workpaper["ModifiedDate"] = DateTime.UtcNow;
            store.Write($"{Workpapers}/{id}.json", workpaper);
            return Store.Json(id);
        });
        app.MapPut("/api/workpapers", async (HttpRequest r) =>
        {
            var workpaper = (await Store.ReadBody(r))!.AsObject();
            var id = Store.GuidOf(workpaper, "Id");
            var stored = store.Read($"{Workpapers}/{id}.json");
            if (stored == null)
            {
                return Results.NotFound($"Workpaper {id} not found.");
            }

            // The status is set through its own path and the creation date is the server's.
            workpaper["Status"] = stored["Status"]?.DeepClone();
            workpaper["CreatedDate"] = stored["CreatedDate"]?.DeepClone();
            workpaper["ModifiedDate"] = DateTime.UtcNow;
            store.Write($"{Workpapers}/{id}.json", workpaper);
            return Store.Json(id);
        });
        app.MapGet("/api/workpapers/{id:guid}", (Guid id) => Store.Json(store.Read($"{Workpapers}/{id}.json")));
        app.MapPut("/api/workpapers/{id:guid}/status", async (HttpRequest r, Guid id) =>
        {
            var stored = store.Read($"{Workpapers}/{id}.json");
            if (stored == null)
            {
                return Results.NotFound($"Workpaper {id} not found.");
            }

            stored["Status"] = (await Store.ReadBody(r))?["Data"]?.DeepClone();
            stored["ModifiedDate"] = DateTime.UtcNow;
            store.Write($"{Workpapers}/{id}.json", stored);
            return Results.NoContent();
        });

        MapItems(app, store);

        app.MapPost("/api/autoinsert/suggestions", async (HttpRequest r) => Store.Json(Suggestions(store, (await Store.ReadBody(r))!)));
    }

    private static IResult Refuse(Store store, HttpContext c, int productNumber)
    {
        var user = Users.ById(store, c.Items["sub"] as string)?.DeepClone().AsObject();
        user?.Remove("Password");
        return Store.Json(new JsonObject
        {
            ["Firm"] = null,
            ["User"] = user,
            ["ProductExcelId"] = productNumber,
            ["IsLicensed"] = false,
            ["LicensedMessage"] = "No licence is held for this user.",
            ["Options"] = null
        });
    }

    private static void MapItems(WebApplication app, Store store)
    {
        app.MapGet("/api/workpaperitems/{id:guid}", (HttpContext c, Guid id) => Store.Json(Expand(store, c, store.Read($"{Items}/{id}.json"), true)));
        app.MapGet("/api/workpaperitems/byworkbook/unresolved/{workbookId:guid}", (Guid workbookId) =>
            Store.Json(ItemsOf(store, workbookId, null).GroupBy(i => Store.Str(i, "SheetId")).Select(g => new
            {
                SheetId = g.Key,
                Unresolved = g.Count(i => Store.Dec(i, "Status") != Resolved),
                Resolved = g.Count(i => Store.Dec(i, "Status") == Resolved),
                Total = g.Count()
            }).ToList()));
        app.MapGet("/api/workpaperitems/byworkbook/{workbookId:guid}", (HttpContext c, Guid workbookId) => List(store, c, workbookId, null, false));
        app.MapGet("/api/workpaperitems/byworkbook/{workbookId:guid}/detailed", (HttpContext c, Guid workbookId) => List(store, c, workbookId, null, true));
        app.MapGet("/api/workpaperitems/byworkbook/{workbookId:guid}/{sheetId}", (HttpContext c, Guid workbookId, string sheetId) => List(store, c, workbookId, sheetId, false));
        app.MapGet("/api/workpaperitems/byworkbook/{workbookId:guid}/{sheetId}/detailed", (HttpContext c, Guid workbookId, string sheetId) => List(store, c, workbookId, sheetId, true));
        app.MapGet("/api/workpaperitems/byworkbook/{workbookId:guid}/{sheetId}/byrangename/{rangeName}", (HttpContext c, Guid workbookId, string sheetId, string rangeName) =>
            Store.Json(Expand(store, c, ItemsOf(store, workbookId, sheetId).FirstOrDefault(i => Store.Str(i, "Range") == rangeName), true)));

        app.MapPost("/api/workpaperitems", async (HttpContext c, CancellationToken _) =>
        {
            var item = (await Store.ReadBody(c.Request))!.AsObject();
            var id = Guid.NewGuid();
            var conversationId = Guid.NewGuid();
            item["Id"] = id;
            item["ConversationId"] = conversationId;
            item["Conversation"] = new JsonObject
            {
                ["Id"] = conversationId,
                ["StartedById"] = item["AuthorId"]?.DeepClone(),
                ["Title"] = item["Title"]?.DeepClone(),
                ["Messages"] = new JsonArray()
            };
            store.Write($"{Items}/{id}.json", item);
            return Store.Json(id);
        });
        app.MapPut("/api/workpaperitems", async (HttpRequest r) =>
        {
            var item = (await Store.ReadBody(r))!.AsObject();
            var id = Store.GuidOf(item, "Id");
            var stored = store.Read($"{Items}/{id}.json");
            if (stored == null)
            {
                return Results.NotFound($"Workpaper item {id} not found.");
            }

            // The conversation is kept by the server; messages are added through postmessage.
            item["ConversationId"] = stored["ConversationId"]?.DeepClone();
            item["Conversation"] = stored["Conversation"]?.DeepClone();
            store.Write($"{Items}/{id}.json", item);
            return Results.NoContent();
        });
        app.MapDelete("/api/workpaperitems/{id:guid}", (Guid id) => store.Delete($"{Items}/{id}.json") ? Results.NoContent() : Results.NotFound());
        app.MapPost("/api/workpaperitems/{id:guid}/postmessage", async (HttpContext c, Guid id) =>
        {
            var item = store.Read($"{Items}/{id}.json");
            if (item == null)
            {
                return Results.NotFound($"Workpaper item {id} not found.");
            }

            var sub = c.Items["sub"] as string;
            var user = Users.ById(store, sub);
            var messages = item["Conversation"]!["Messages"]!.AsArray();
            messages.Add(new JsonObject
            {
                ["Id"] = Guid.NewGuid(),
                ["ConversationId"] = item["ConversationId"]?.DeepClone(),
                ["UserId"] = sub,
                ["Content"] = (await Store.ReadBody(c.Request))?["Data"]?.DeepClone(),
                ["Type"] = 0,
                ["CreatedDate"] = DateTime.UtcNow,
                ["Edited"] = false,
                ["User"] = user == null ? null : UltraLight(user),
                ["Hyperlinks"] = new JsonArray()
            });
            store.Write($"{Items}/{id}.json", item);
            return Results.NoContent();
        });
        app.MapPut("/api/workpaperitems/updatestatusbulk", async (HttpRequest r) =>
        {
            var request = await Store.ReadBody(r);
            foreach (var itemId in request!["ItemIds"]!.AsArray())
            {
                var item = store.Read($"{Items}/{itemId}.json");
                if (item == null)
                {
                    return Results.NotFound($"Workpaper item {itemId} not found.");
                }

                item["Status"] = request["Status"]?.DeepClone();
                store.Write($"{Items}/{itemId}.json", item);
            }

            return Results.NoContent();
        });
        // Unresolved items on each previous sheet are carried to the new workpaper's sheet, with
        // their conversations.
        app.MapPut("/api/workpaperitems/rollover", async (HttpRequest r) =>
        {
            var request = await Store.ReadBody(r);
            var previous = ItemsOf(store, Store.GuidOf(request, "PreviousWorkpaperId"), null);
            foreach (var map in request!["WorkpaperItems"]!.AsArray())
            {
                foreach (var item in previous.Where(i => Store.Str(i, "SheetId") == Store.Str(map, "Previous") && Store.Dec(i, "Status") != Resolved))
                {
                    var copy = item.DeepClone();
                    var id = Guid.NewGuid();
                    var conversationId = Guid.NewGuid();
                    copy["Id"] = id;
                    copy["WorkpaperId"] = request["NewWorkpaperId"]!.DeepClone();
                    copy["SheetId"] = map!["New"]?.DeepClone();
                    copy["ConversationId"] = conversationId;
                    copy["Conversation"]!["Id"] = conversationId;
                    foreach (var message in copy["Conversation"]!["Messages"]!.AsArray())
                    {
                        message!["Id"] = Guid.NewGuid();
                        message["ConversationId"] = conversationId;
                    }

                    store.Write($"{Items}/{id}.json", copy);
                }
            }

            return Results.NoContent();
        });
    }

    private static List<JsonNode> ItemsOf(Store store, Guid workbookId, string? sheetId) =>
        store.ReadAll(Items).Select(e => e.Node)
            .Where(i => Store.GuidOf(i, "WorkpaperId") == workbookId && (sheetId == null || Store.Str(i, "SheetId") == sheetId))
            .ToList();

    private static IResult List(Store store, HttpContext c, Guid workbookId, string? sheetId, bool detailed) =>
        Store.Json(new JsonArray(ItemsOf(store, workbookId, sheetId).Select(i => Expand(store, c, i, detailed)).ToArray()));

    /// <summary>
    /// An item as read back: its workpaper and addressee filled in, its messages marked as the
    /// caller's own; without detail the conversation is left out.
    /// </summary>
    private static JsonNode? Expand(Store store, HttpContext c, JsonNode? item, bool detailed)
    {
        if (item == null)
        {
            return null;
        }

        item["Workpaper"] = store.Read($"{Workpapers}/{Store.Str(item, "WorkpaperId")}.json");
        var attention = Users.ById(store, Store.Str(item, "AttentionOfId"));
        item["AttentionOfUser"] = attention == null ? null : UltraLight(attention);
        if (!detailed)
        {
            item.AsObject().Remove("Conversation");
            return item;
        }

        foreach (var message in item["Conversation"]?["Messages"]?.AsArray() ?? new JsonArray())
        {
            message!["Mine"] = Store.Str(message, "UserId") is string userId && userId == c.Items["sub"] as string;
        }

        return item;
    }

    private static JsonObject UltraLight(JsonNode user) => new()
    {
        ["Id"] = user["Id"]?.DeepClone(),
        ["GivenName"] = user["GivenName"]?.DeepClone(),
        ["Surname"] = user["Surname"]?.DeepClone(),
        ["Email"] = user["Email"]?.DeepClone(),
        ["Code"] = user["Code"]?.DeepClone()
    };

    /// <summary>
    /// Rule suggestions from autoinsert/rules.json (section, account number range, words in the
    /// account name), then word-match suggestions from the templates that allow them.
    /// </summary>
    private static List<object> Suggestions(Store store, JsonNode request)
    {
        var suggestions = new List<object>();
        var rules = store.ReadArray("autoinsert/rules.json");
        var productId = (int)Store.Dec(request, "ProductId");
        var templates = Templates.Catalogue(store)
            .Where(t => (int)Store.Dec(t, "ProductNumber") == productId && Store.Bool(t, "AllowAiAutoInsertSuggestion")).ToList();
        foreach (var account in request["Accounts"]?.AsArray() ?? new JsonArray())
        {
            var sortId = Store.Str(account, "SortId");
            var accountNo = Store.Str(account, "AccountNo") ?? string.Empty;
            var accountName = Store.Str(account, "AccountName") ?? string.Empty;
            foreach (var rule in rules)
            {
                if ((Store.Str(rule, "Section") is string section && !string.Equals(section, Store.Str(account, "Section"), StringComparison.OrdinalIgnoreCase))
                    || (Store.Str(rule, "AccountNoFrom") is string from && string.CompareOrdinal(accountNo, from) < 0)
                    || (Store.Str(rule, "AccountNoTo") is string to && string.CompareOrdinal(accountNo, to) > 0)
                    || (Store.Str(rule, "AccountNameContains") is string words && accountName.IndexOf(words, StringComparison.OrdinalIgnoreCase) < 0))
                {
                    continue;
                }

                suggestions.Add(new { SuggestionSource = 0, SortId = sortId, WorkpaperTemplateId = Store.GuidOf(rule, "WorkpaperTemplateId"), Score = rule!["Score"] == null ? 1f : (float)Store.Dec(rule, "Score") });
            }

            foreach (var template in templates)
            {
                var words = (Store.Str(template, "Name") ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries).Where(w => w.Length > 3).ToList();
                var score = words.Count == 0 ? 0f : (float)words.Count(w => accountName.Contains(w, StringComparison.OrdinalIgnoreCase)) / words.Count;
                if (score >= 0.5f)
                {
                    suggestions.Add(new { SuggestionSource = 1, SortId = sortId, WorkpaperTemplateId = Store.GuidOf(template, "Id"), Score = score });
                }
            }
        }

        return suggestions;
    }
}
