// Stands in for the Smart Workpapers web API's accounting connections (api/connections/...): each
// connection's files are connections/<connection>/<fileId>.json in the data folder, holding the
// file, its client, its datasets, its accounts and its dated journal lines. Every figure (trial
// balance, ledger, debtors, creditors, BAS, wages, rental property, taxonomy) is worked out from
// those journal lines: debits positive, credits negative.
using System.Text.Json.Nodes;

namespace WorkpapersServer;

public static class Connections
{
    private static readonly string[] Names = { "bgl360", "class", "melrivex", "xero", "qbo", "myob/ar", "myob/es", "myworkpapers" };
    private static readonly string[] BalanceSheetClasses = { "Asset", "Liability", "Equity" };
    private static readonly string[] RentalIncome = { "GrossRent", "OtherIncome" };
    private static readonly string[] RentalExpenses = { "Advertising", "BankCharges", "BodyCorporate", "BorrowingExpenses", "Cleaning", "Rates", "Depreciation", "Gardening",
        "Insurance", "Interest", "LandTax", "Legal", "PestControl", "PropertyAgent", "Repairs", "CapitalWorks", "Travel", "WaterCharges", "Sundry" };

    private record Account(string Id, string Name, string? Section, string Class, string? Control, JsonNode Node);

    private record Line(DateTime Date, string? TransactionId, string? Description, string AccountId, decimal Amount, decimal Gst, decimal Quantity, string? Contact, string? Reference, string? DatasetId);

    private class Ledger
    {
        public Ledger(string fileId, JsonNode node)
        {
            FileId = fileId;
            Node = node;
            Accounts = (node["Accounts"]?.AsArray() ?? new JsonArray()).Select(a => new Account(Store.Str(a, "Id")!, Store.Str(a, "Name") ?? string.Empty,
                Store.Str(a, "Section"), Store.Str(a, "Class") ?? "Expense", Store.Str(a, "Control"), a!)).ToList();
            Lines = (node["Journals"]?.AsArray() ?? new JsonArray()).Select(l => new Line(DateTime.Parse(Store.Str(l, "Date")!).Date, Store.Str(l, "TransactionId"),
                Store.Str(l, "Description"), Store.Str(l, "AccountId")!, Store.Dec(l, "Amount"), Store.Dec(l, "Gst"), Store.Dec(l, "Quantity"),
                Store.Str(l, "Contact"), Store.Str(l, "Reference"), Store.Str(l, "DatasetId"))).ToList();
        }

        public string FileId { get; }
        public JsonNode Node { get; }
        public List<Account> Accounts { get; }
        public List<Line> Lines { get; }

        public IEnumerable<Line> Of(string? datasetId) => Lines.Where(l => datasetId == null || l.DatasetId == null || string.Equals(l.DatasetId, datasetId, StringComparison.OrdinalIgnoreCase));

        public IEnumerable<Line> Control(string control, DateTime from, DateTime to, string? datasetId = null) =>
            Of(datasetId).Where(l => l.Date >= from && l.Date <= to && Accounts.Any(a => a.Id == l.AccountId && a.Control == control));

        public JsonNode? Dataset(string? datasetId) =>
            Node["Datasets"]?.AsArray().FirstOrDefault(d => string.Equals(Store.Str(d, "Id"), datasetId, StringComparison.OrdinalIgnoreCase));
    }

    public static void Map(WebApplication app, Store store)
    {
        foreach (var name in Names)
        {
            var folder = "connections/" + name.Replace('/', '-');
            var group = app.MapGroup("/api/connections/" + name);
            Ledger? Load(string? fileId) => fileId == null ? null : store.Read($"{folder}/{Path.GetFileName(fileId)}.json") is JsonNode n ? new Ledger(fileId, n) : null;
            Ledger? ByDataset(string? datasetId) => store.ReadAll(folder).Select(e => new Ledger(e.Name, e.Node)).FirstOrDefault(l => l.Dataset(datasetId) != null);
            Ledger? Find(string? fileId, string? datasetId) => Load(fileId) ?? ByDataset(datasetId);
            IResult With(Ledger? ledger, Func<Ledger, object?> answer) => ledger == null ? Results.NotFound("No such file.") : Answer(answer(ledger));

            foreach (var files in new[] { "funds", "files" })
            {
                group.MapGet("/" + files, (string? search) => Store.Json(store.ReadAll(folder)
                    .Select(e => FileOf(e.Name, e.Node))
                    .Where(f => string.IsNullOrEmpty(search) || (Store.Str(f, "FileName") ?? string.Empty).Contains(search, StringComparison.OrdinalIgnoreCase))
                    .ToList()));
                group.MapGet("/" + files + "/{fileId}", (string fileId) => With(Load(fileId), l => ClientOf(l)));
                // Sources that sign in with the user's own password (MYOB AccountRight): a file
                // holding a Username and Password answers only to those.
                group.MapPost("/" + files + "/{fileId}", async (HttpRequest r, string fileId) =>
                {
                    var ledger = Load(fileId);
                    var login = await Store.ReadBody(r);
                    if (ledger != null && Store.Str(ledger.Node, "Password") is string password
                        && (Store.Str(login, "Username") != Store.Str(ledger.Node, "Username") || Store.Str(login, "Password") != password))
                    {
                        return Results.Json(new { Message = "The user name or password for this file is wrong." }, statusCode: 401);
                    }

                    return With(ledger, l => ClientOf(l));
                });
                group.MapGet("/" + files + "/{fileId}/trial-balance/{start:datetime}/{end:datetime}", (string fileId, DateTime start, DateTime end) =>
                    With(Load(fileId), l => TrialBalance(l, null, null, start, end)));
                group.MapGet("/" + files + "/{fileId}/trial-balance/{end:datetime}", (string fileId, DateTime end) =>
                    With(Load(fileId), l => TrialBalance(l, null, null, YearStart(end), end)));
                // With accountId in the query the first date is the start; otherwise it is the
                // account and the year runs to the end date.
                group.MapGet("/" + files + "/{fileId}/ledger/{first}/{end:datetime}", (string fileId, string first, DateTime end, string? accountId) =>
                    With(Load(fileId), l => accountId != null
                        ? LedgerRows(l, null, accountId, DateTime.Parse(first), end)
                        : LedgerRows(l, null, first, YearStart(end), end)));
                group.MapGet("/" + files + "/{fileId}/property/{property}/{date:datetime}", (string fileId, string property, DateTime date) =>
                    With(Load(fileId), l => Rental(l, property, date)));
            }

            group.MapGet("/debtors", (string? fileId, string? datasetId, DateTime date) => With(Find(fileId, datasetId), l => Balances(l, "Debtors", 1, datasetId, date)));
            group.MapGet("/creditors", (string? fileId, string? datasetId, DateTime date) => With(Find(fileId, datasetId), l => Balances(l, "Creditors", -1, datasetId, date)));
            group.MapGet("/bas", (string? fileId, string? datasetId, DateTime startDate, DateTime endDate) => With(Find(fileId, datasetId), l => Bas(l, datasetId, startDate, endDate)));
            group.MapGet("/wages", (string? fileId, string? datasetId, DateTime startDate, DateTime endDate) => With(Find(fileId, datasetId), l => Wages(l, datasetId, startDate, endDate)));
            group.MapGet("/taxonomy", (string? fileId, string? datasetId, DateTime startDate, DateTime endDate) => With(Find(fileId, datasetId), l => Taxonomy(l, datasetId, startDate, endDate)));

            // Dataset paths (Cirrus and Melrivex).
            group.MapGet("/datasets/{fileId}", (string fileId) => With(Load(fileId), l => l.Node["Datasets"] ?? new JsonArray()));
            group.MapGet("/source/{datasetId}", (string datasetId) => With(ByDataset(datasetId), l => l.Dataset(datasetId)!["Source"]));
            group.MapGet("/clientdetails/from-dataset", (string? fileId, string datasetId) => With(Find(fileId, datasetId), l => ClientOf(l)));
            group.MapPut("/trialbalance", async (HttpRequest r) =>
            {
                var request = await Store.ReadBody(r);
                var start = DateTime.Parse(Store.Str(request, "StartDate")!);
                var end = DateTime.Parse(Store.Str(request, "EndDate")!);
                return With(Find(Store.Str(request, "FileId"), Store.Str(request, "DatasetId")),
                    l => TrialBalance(l, Store.Str(request, "DatasetId"), Store.Str(request, "ComparativeDatasetId"), start, end));
            });
            group.MapGet("/ledger/{datasetId}", (HttpContext c, string datasetId, string? fileId, string accountId, DateTime? startDate, DateTime? endDate) =>
                With(Find(fileId, datasetId), l => LedgerRows(l, datasetId, accountId,
                    startDate ?? DateTime.Parse(Store.Str(l.Dataset(datasetId), "StartDate") ?? DateTime.MinValue.ToString("s")),
                    endDate ?? DateTime.Parse(Store.Str(l.Dataset(datasetId), "EndDate") ?? DateTime.MaxValue.ToString("s")),
                    $"{c.Request.Scheme}://{c.Request.Host}/connections/{name}/journal?fileId={Uri.EscapeDataString(l.FileId)}&datasetId={Uri.EscapeDataString(datasetId)}")));
            group.MapGet("/journal-url", (HttpContext c, string fileId, string datasetId) =>
                With(Load(fileId), l => new { Data = $"{c.Request.Scheme}://{c.Request.Host}/connections/{name}/journal?fileId={Uri.EscapeDataString(fileId)}&datasetId={Uri.EscapeDataString(datasetId)}" }));
        }
    }

    private static IResult Answer(object? value) => value is JsonNode node ? Store.Json(node) : value == null ? Results.NotFound() : Store.Json(value);

    private static DateTime YearStart(DateTime end) => end.AddYears(-1).AddDays(1);

    private static JsonNode FileOf(string fileId, JsonNode node)
    {
        var file = node["File"]?.DeepClone().AsObject() ?? new JsonObject(Store.NodeOptions);
        file["FileId"] = fileId;
        return file;
    }

    private static JsonNode ClientOf(Ledger ledger)
    {
        var client = ledger.Node["Client"]?.DeepClone().AsObject() ?? new JsonObject(Store.NodeOptions);
        client["FileId"] = ledger.FileId;
        return client;
    }

    private static decimal Balance(Ledger ledger, IEnumerable<Line> lines, Account account, DateTime start, DateTime end) =>
        lines.Where(l => l.AccountId == account.Id && l.Date <= end && (BalanceSheetClasses.Contains(account.Class) || l.Date >= start)).Sum(l => l.Amount);

    /// <summary>
    /// One row per account with a balance: balance-sheet accounts to the end date, profit and loss
    /// accounts over the period; the comparative is the year before.
    /// </summary>
    private static List<object> TrialBalance(Ledger ledger, string? datasetId, string? comparativeDatasetId, DateTime start, DateTime end)
    {
        var current = ledger.Of(datasetId).ToList();
        var comparative = ledger.Of(comparativeDatasetId ?? datasetId).ToList();
        return ledger.Accounts
            .Select(a => (Account: a, Current: Balance(ledger, current, a, start, end), Comparative: Balance(ledger, comparative, a, start.AddYears(-1), end.AddYears(-1))))
            .Where(r => r.Current != 0 || r.Comparative != 0)
            .Select((r, i) => (object)new
            {
                Id = r.Account.Id,
                SortOrder = i + 1,
                Level = Store.Str(r.Account.Node, "Level") is string level ? int.Parse(level) : 2,
                Format = Store.Str(r.Account.Node, "Format") ?? "Line_2",
                Section = r.Account.Section,
                AccountName = r.Account.Name,
                CurrentBalance = r.Current,
                ComparativeBalance = r.Comparative,
                Commands = Store.Str(r.Account.Node, "Commands")
            }).ToList();
    }

    /// <summary>
    /// A dataset's ledger (journalUrl given) links each line to its journal.
    /// </summary>
    private static object? LedgerRows(Ledger ledger, string? datasetId, string accountId, DateTime start, DateTime end, string? journalUrl = null)
    {
        var account = ledger.Accounts.FirstOrDefault(a => a.Id == accountId);
        if (account == null)
        {
            return null;
        }

        var lines = ledger.Of(datasetId).Where(l => l.AccountId == accountId).ToList();
        var rows = new List<object>();
        var opening = lines.Where(l => l.Date < start).Sum(l => l.Amount);
        if (BalanceSheetClasses.Contains(account.Class) && opening != 0)
        {
            rows.Add(new { Date = start, TransactionId = (string?)null, Description = (string?)"Opening Balance", JournalUrl = (string?)null, Quantity = 0m, Balance = opening });
        }

        rows.AddRange(lines.Where(l => l.Date >= start && l.Date <= end).OrderBy(l => l.Date)
            .Select(l => new { l.Date, l.TransactionId, l.Description, JournalUrl = journalUrl == null || l.TransactionId == null ? null : journalUrl + "&transactionId=" + Uri.EscapeDataString(l.TransactionId), l.Quantity, Balance = l.Amount }));
        return rows;
    }

    /// <summary>
    /// Debtors (sign 1) or creditors (sign -1) per contact at the date, each line aged into its
    /// 30/60/90/90+ day band as the model's AddMoney does; the prior year's figures are those as
    /// at the same date a year earlier.
    /// </summary>
    private static object Balances(Ledger ledger, string control, int sign, string? datasetId, DateTime date)
    {
        var prior = date.AddYears(-1);
        var balances = ledger.Control(control, DateTime.MinValue, date, datasetId)
            .GroupBy(l => l.Contact ?? string.Empty)
            .Select(g =>
            {
                var bands = Bands(g, sign, date);
                var priorBands = Bands(g.Where(l => l.Date <= prior), sign, prior);
                decimal Gst(DateTime at) => -sign * ledger.Of(datasetId).Where(l => l.Contact == g.Key && l.Date <= at).Sum(l => l.Gst);
                return new
                {
                    Detail = g.Key,
                    Balance = new MoneyValue(bands.Sum(), priorBands.Sum()),
                    GST = new MoneyValue(Gst(date), Gst(prior)),
                    Reference = g.Select(l => l.Reference).LastOrDefault(r => r != null),
                    Band30Days = new MoneyValue(bands[0], priorBands[0]),
                    Band60Days = new MoneyValue(bands[1], priorBands[1]),
                    Band90Days = new MoneyValue(bands[2], priorBands[2]),
                    Band90PlusDays = new MoneyValue(bands[3], priorBands[3])
                };
            })
            .Where(b => b.Balance.Value != 0)
            .ToList();
        var priorTotal = sign * ledger.Control(control, DateTime.MinValue, prior, datasetId).Sum(l => l.Amount);
        return new { Total = new MoneyValue(balances.Sum(b => b.Balance.Value), priorTotal), Balances = balances };
    }

    private static decimal[] Bands(IEnumerable<Line> lines, int sign, DateTime date)
    {
        var bands = new decimal[4];
        foreach (var line in lines)
        {
            var age = (date - line.Date).Days;
            bands[age <= 30 ? 0 : age <= 60 ? 1 : age <= 90 ? 2 : 3] += sign * line.Amount;
        }

        return bands;
    }

    private static IEnumerable<(DateTime Start, DateTime End)> Months(DateTime start, DateTime end)
    {
        for (var month = new DateTime(start.Year, start.Month, 1); month <= end; month = month.AddMonths(1))
        {
            yield return (month < start ? start : month, month.AddMonths(1).AddDays(-1) > end ? end : month.AddMonths(1).AddDays(-1));
        }
    }

    private static List<object> Wages(Ledger ledger, string? datasetId, DateTime start, DateTime end) =>
        Months(start, end).Select(m => (object)new
        {
            StartDate = m.Start,
            EndDate = m.End,
            Gross = ledger.Control("Wages", m.Start, m.End, datasetId).Sum(l => l.Amount),
            Tax = -ledger.Control("PAYG", m.Start, m.End, datasetId).Where(l => l.Amount < 0).Sum(l => l.Amount),
            Super = ledger.Control("Super", m.Start, m.End, datasetId).Sum(l => l.Amount)
        }).ToList();

    /// <summary>
    /// One BAS per month: sales and GST on sales from income lines, purchases and GST on purchases
    /// from asset (capital) and expense lines, wages and tax withheld from the wage accounts.
    /// </summary>
    private static List<object> Bas(Ledger ledger, string? datasetId, DateTime start, DateTime end) =>
        Months(start, end).Select(m =>
        {
            var lines = ledger.Of(datasetId).Where(l => l.Date >= m.Start && l.Date <= m.End)
                .Select(l => (Line: l, Account: ledger.Accounts.FirstOrDefault(a => a.Id == l.AccountId))).Where(l => l.Account != null).ToList();
            var income = lines.Where(l => l.Account!.Class == "Income").ToList();
            var capital = lines.Where(l => l.Account!.Class == "Asset" && l.Line.Gst != 0).ToList();
            var purchases = lines.Where(l => l.Account!.Class == "Expense" && l.Account.Control != "Wages" && l.Account.Control != "Super").ToList();
            return (object)new
            {
                StartDate = m.Start,
                EndDate = m.End,
                AccountingBasis = 1,
                LabelG1 = -income.Sum(l => l.Line.Amount + l.Line.Gst),
                DoesG1IncludeGST = true,
                LabelG2 = 0m,
                LabelG3 = -income.Where(l => l.Line.Gst == 0).Sum(l => l.Line.Amount),
                LabelG10 = capital.Sum(l => l.Line.Amount + l.Line.Gst),
                LabelG11 = purchases.Sum(l => l.Line.Amount + l.Line.Gst),
                LabelW1 = ledger.Control("Wages", m.Start, m.End, datasetId).Sum(l => l.Amount),
                LabelW2 = -ledger.Control("PAYG", m.Start, m.End, datasetId).Where(l => l.Amount < 0).Sum(l => l.Amount),
                LabelW3 = 0m,
                LabelW4 = 0m,
                Label1A = -income.Sum(l => l.Line.Gst),
                Label5A = 0m,
                Label7 = 0m,
                Label1B = capital.Concat(purchases).Sum(l => l.Line.Gst),
                Label5B = 0m
            };
        }).ToList();

    /// <summary>
    /// The year to the date for the accounts whose Property is the one asked for, each account's
    /// RentalItem naming the line of the schedule; the prior year goes beside it.
    /// </summary>
    private static object? Rental(Ledger ledger, string property, DateTime date)
    {
        var accounts = ledger.Accounts.Where(a => string.Equals(Store.Str(a.Node, "Property"), property, StringComparison.OrdinalIgnoreCase)).ToList();
        var details = ledger.Node["Properties"]?.AsArray().FirstOrDefault(p => string.Equals(Store.Str(p, "Name"), property, StringComparison.OrdinalIgnoreCase));
        if (accounts.Count == 0 && details == null)
        {
            return null;
        }

        decimal Sum(string item, DateTime end) => (RentalIncome.Contains(item) ? -1 : 1) * ledger.Lines
            .Where(l => l.Date > end.AddYears(-1) && l.Date <= end && accounts.Any(a => a.Id == l.AccountId && Store.Str(a.Node, "RentalItem") == item)).Sum(l => l.Amount);

        var rental = new JsonObject
        {
            ["PropertyName"] = property,
            ["Address"] = details?["Address"]?.DeepClone(),
            ["DateFirstRented"] = details?["DateFirstRented"]?.DeepClone(),
            ["NumberOfWeeksRented"] = details?["NumberOfWeeksRented"]?.DeepClone(),
            ["Distribution"] = details?["Distribution"]?.DeepClone()
        };
        foreach (var item in RentalIncome.Concat(RentalExpenses))
        {
            rental[item] = MoneyNode(Sum(item, date), Sum(item, date.AddYears(-1)));
        }

        decimal Total(IEnumerable<string> items, bool prior) => items.Sum(i => Store.Dec(rental[i], prior ? "PriorYearValue" : "Value"));
        rental["TotalExpenses"] = MoneyNode(Total(RentalExpenses, false), Total(RentalExpenses, true));
        rental["NetIncome"] = MoneyNode(Total(RentalIncome, false) - Total(RentalExpenses, false), Total(RentalIncome, true) - Total(RentalExpenses, true));
        return rental;
    }

    private static List<object> Taxonomy(Ledger ledger, string? datasetId, DateTime start, DateTime end)
    {
        var lines = ledger.Of(datasetId).ToList();
        return ledger.Accounts.Where(a => Store.Str(a.Node, "TaxonomyId") != null)
            .Select(a => (Account: a, Balance: Balance(ledger, lines, a, start, end)))
            .Where(r => r.Balance != 0)
            .Select(r => (object)new
            {
                SourceAccountId = Store.GuidOf(r.Account.Node, "SourceAccountId"),
                AccountNo = r.Account.Id,
                AccountName = r.Account.Name,
                TaxonomyId = Store.Str(r.Account.Node, "TaxonomyId"),
                Taxonomy = Store.Str(r.Account.Node, "Taxonomy"),
                IsPrimaryProduction = Store.Bool(r.Account.Node, "IsPrimaryProduction"),
                IsNonDeductible = Store.Bool(r.Account.Node, "IsNonDeductible"),
                Balance = Math.Abs(r.Balance),
                BalanceDrCr = r.Balance,
                LedgerSide = r.Balance >= 0 ? 1 : -1,
                IsSwinging = Store.Bool(r.Account.Node, "IsSwinging")
            }).ToList();
    }

    private record MoneyValue(decimal Value, decimal PriorYearValue);

    private static JsonObject MoneyNode(decimal value, decimal prior) => new() { ["Value"] = value, ["PriorYearValue"] = prior };
}
