// Stands in for the firm's user list that the web API and the identity server share: users.json
// in the data folder (the user fields the add-in reads, plus Password for the password grant).
using System.Text.Json.Nodes;

namespace WorkpapersServer;

public static class Users
{
    public const string File = "users.json";

    /// <summary>
    /// A data folder without users.json gets one user to sign in as, which can be edited there.
    /// </summary>
    public static void Seed(Store store)
    {
        if (store.Read(File) != null)
        {
            return;
        }

        store.Write(File, new JsonArray(new JsonObject
        {
            ["Id"] = Guid.NewGuid(),
            ["FirmId"] = Guid.NewGuid(),
            ["GivenName"] = "Sam",
            ["Surname"] = "Preparer",
            ["Email"] = "sam@example.com",
            ["Password"] = "password",
            ["Code"] = "SP",
            ["IsPartner"] = true,
            ["IsManager"] = true,
            ["Inactive"] = false
        }));
    }

    /// <summary>
    /// The user with this email, or the first user when no email is given.
    /// </summary>
    public static JsonNode? Find(Store store, string? email)
    {
        var users = store.ReadArray(File);
        return string.IsNullOrEmpty(email)
            ? users.FirstOrDefault()
            : users.FirstOrDefault(u => string.Equals(Store.Str(u, "Email"), email, StringComparison.OrdinalIgnoreCase));
    }

    public static JsonNode? ById(Store store, string? id) =>
        store.ReadArray(File).FirstOrDefault(u => id != null && string.Equals(Store.Str(u, "Id"), id, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// api/users, filtered to partners or managers when asked; passwords are never sent.
    /// </summary>
    public static IResult List(Store store, bool? filterByPartner, bool? filterByManager)
    {
        var users = store.ReadArray(File)
            .Where(u => filterByPartner != true || Store.Bool(u, "IsPartner"))
            .Where(u => filterByManager != true || Store.Bool(u, "IsManager"))
            .Select(u =>
            {
                var copy = u!.DeepClone().AsObject();
                copy.Remove("Password");
                return (JsonNode)copy;
            });
        return Store.Json(new JsonArray(users.ToArray()));
    }
}
