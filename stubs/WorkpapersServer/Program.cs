// Stands in for the Smart Workpapers web API, its identity server and its update server, bound to
// the address given with --urls and keeping its data in the folder given with --data.
using WorkpapersServer;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();

var store = new Store(builder.Configuration["data"] ?? Path.Combine(Path.GetTempPath(), "WorkpapersServer"));
Users.Seed(store);
var identity = new Identity(store);
app.Logger.LogInformation("Data folder {DataFolder}", store.Root);

// A bearer token, when one is sent to api/..., must be one this server signed and still valid;
// its user is the caller the API records.
app.Use(async (context, next) =>
{
    var token = Identity.Bearer(context);
    if (context.Request.Path.StartsWithSegments("/api") && token != null)
    {
        var claims = identity.Validate(token, true);
        if (claims == null)
        {
            context.Response.StatusCode = StatusCodes.Status401Unauthorized;
            await context.Response.WriteAsync("The access token is invalid or has expired.");
            return;
        }

        context.Items["sub"] = Store.Str(claims, "sub");
    }

    await next();
});

identity.Map(app);
Api.Map(app, store);
Templates.Map(app, store);
Connections.Map(app, store);
Updates.Map(app, store);

app.Run();
