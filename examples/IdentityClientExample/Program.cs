using System;
using System.Threading.Tasks;
using GalsaLia.Identity.Client;

// Signs in with a user name and password, prints the user's claims and a token, then signs out.
// Usage: IdentityClientExample.exe <serverUrl> <clientId> <secret> <username> <password>
internal static class Program
{
    private static async Task<int> Main(string[] args)
    {
        if (args.Length < 5)
        {
            Console.Error.WriteLine("Usage: IdentityClientExample <serverUrl> <clientId> <secret> <username> <password>");
            return 1;
        }

        IAuthClient client = new AuthClient(args[0], args[1], "IdentityClientExample", args[2]);
        if (!await client.LoginAsync(args[3], args[4]))
        {
            Console.Error.WriteLine(client.LoginMessage);
            return -1;
        }

        Console.WriteLine($"{client.UserDisplay} <{client.Email}> {client.UserId}");
        Console.WriteLine($"Token: {await client.GetTokenAsync()}");
        client.Logout();
        Console.WriteLine($"Logged in after logout: {client.LoggedIn}");
        return 0;
    }
}
