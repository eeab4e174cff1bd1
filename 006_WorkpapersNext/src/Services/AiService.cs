/*
 * Asks the remote service for auto-insert suggestions. GetSuggestions copies each account's sort
 * id, section, number and name into request models and bundles them with the entity type,
 * software, product id and period. It serialises that bundle as UTF-8 JSON, posts it to the
 * suggestions route and returns the list that the shared ApiService deserialises from the reply.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Workpapers.Next.DTOs;
using Workpapers.Next.DTOs.AutoInsert;
using Workpapers.Next.Utilities.AutoInserts.Model;

namespace Workpapers.Next.Services
{
    public class AiService
    {
        private const string EndPoint = "api/autoinsert";

        private readonly ApiService _apiService;

        public AiService()
        {
            _apiService = new ApiService();
        }

        public async Task<List<AutoInsertSuggestion>> GetSuggestions(WorkpaperEntityType entityType, string software, int productId, System.DateTime period, IEnumerable<AutoInsertAccount> autoInserts)
        {
            // ToList runs the projection once, here, so the whole source sequence is read before
            // any network call is made.
            var accounts = autoInserts
                .Select(a => new AutoInsertAccountModel
                {
                    SortId = a.SortId,
                    Section = a.Section,
                    AccountNo = a.AccountNo,
                    AccountName = a.AccountName
                })
                .ToList();

            var dto = new AutoInsertRequestModel
            {
                EntityType = entityType,
                Software = software,
                ProductId = productId,
                Period = period,
                Accounts = accounts
            };

            var serialized = JsonConvert.SerializeObject(dto);
            var content = new StringContent(serialized, System.Text.Encoding.UTF8, "application/json");

            // The full route is "api/autoinsert/suggestions", and the response body is
            // deserialised into the suggestion list.
            var result = await _apiService.PostHttpResponseAsync<List<AutoInsertSuggestion>>(EndPoint + "/suggestions", content);
            return result;
        }

    }
}
