/*
 * Reads and writes workpaper items on the server under "api/workpaperitems". Items can be fetched
 * singly, by sheet range or for a whole workbook, and can be saved (posted when new, put when
 * existing), deleted, messaged, status-updated in bulk and rolled over to a new workpaper.
 * Per-sheet item counts are fetched with any error swallowed, then written into the workbook's
 * count sheet by the static UpdateItemCountList. Construction throws unless AppState.UseCloud is
 * set, so no instance exists outside cloud mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Serilog;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.Model;
using Newtonsoft.Json;
using Workpapers.Next.Utilities.AutoInserts.Model;

namespace Workpapers.Next.Services
{
    public class WorkpaperItemService
    {
        private const string EndPoint = "api/workpaperitems";

        private readonly ApiService _apiService;

        public WorkpaperItemService()
        {
            _apiService = new ApiService();

            if (!AppState.UseCloud)
            {
                // The ApiService is created before this check, but the throw leaves the caller
                // with no instance, so no item request can run outside cloud mode.
                throw new Exception("You cannot use workpaper item functionality without a cloud version of the workpapers.");
            }
        }

        public async Task<WorkpaperItemWithConversationDto> GetWorkpaperItem(Guid id)
        {
            var item = await _apiService.GetHttpResponseAsync<WorkpaperItemWithConversationDto>(string.Format("{0}/{1}", EndPoint, id));
            return item;
        }

        public async Task<WorkpaperItemExpanded> GetWorkpaperItemFromRange(Guid workbookId, string sheetId, string rangeName)
        {
            // The route is .../byworkbook/{workbookId}/{sheetId}/byrangename/{rangeName}, with the
            // range name placed in the path exactly as given.
            var endPoint = string.Format("{0}/byworkbook/{1}/{2}/byrangename/{3}", EndPoint, workbookId, sheetId, rangeName);
            var item = await _apiService.GetHttpResponseAsync<WorkpaperItemExpanded>(endPoint);
            return item;
        }

        /// <summary>
        /// Gets all workpaper items for a particular workbook and sheetname. The detailed parameter is so that we get conversation and message history.
        /// It is the server which determines if the message history is to be return and not sent to the client.
        /// </summary>
        public async Task<List<WorkpaperItemExpanded>> GetWorkpaperItemsForWorkbook(Guid workbookId, string sheetId = null, bool detailed= false)
        {
            // With no sheet the route is .../byworkbook/{workbookId}; with sheet "S1" and detailed
            // set, it becomes .../byworkbook/{workbookId}/S1/detailed.
            var endPoint = EndPoint + "/byworkbook/" + workbookId + (sheetId == null ? string.Empty : "/" + sheetId);

            if (detailed)
                endPoint += "/detailed";

            var item = await _apiService.GetHttpResponseAsync<List<WorkpaperItemExpanded>>(endPoint);

            return item;
        }

        public async Task SaveItem(WorkpaperItemDto item)
        {
            var serialized = JsonConvert.SerializeObject(item);
            var content = new StringContent(serialized, Encoding.UTF8, "application/json");

            // An empty Id marks an item the server has not seen yet. It is posted, and the
            // returned id is written back into the caller's DTO, so saving the same object again
            // becomes a put of the whole item to the base route.
            if (item.Id == default(Guid))
            {
                var id = await _apiService.PostHttpResponseAsync<Guid>(EndPoint, content);
                item.Id = id;
            }
            else
            {
                await _apiService.PutHttpAsync(EndPoint, content);
            }
        }

        public async Task DeleteItem(Guid id)
        {
            await _apiService.DeleteHttpAsync(string.Format("{0}/{1}", EndPoint, id));
        }

        public async Task PostMessage(Guid itemId, string message)
        {
            // A null or empty message returns without sending any request.
            if (string.IsNullOrEmpty(message))
                return;

            // The text is wrapped in StandardRequest so the server receives it inside a JSON
            // request object rather than as a bare string.
            var request = new StandardRequest<string>(message);
            var serialized = JsonConvert.SerializeObject(request);
            var content = new StringContent(serialized, Encoding.UTF8, "application/json");
            var endpoint = EndPoint + string.Format("/{0}/postmessage", itemId);

            await _apiService.PostHttpAsync(endpoint, content);
        }

        public async Task BulkUpdateStatus(IEnumerable<WorkpaperItemDto> items, WorkpaperItemStatus status)
        {
            // Only the ids and the target status are sent. The id sequence is lazy and is
            // enumerated when JsonConvert serialises it just below.
            var dto = new
            {
                ItemIds = items.Select(i => i.Id),
                Status = status
            };

            var serialized = JsonConvert.SerializeObject(dto);
            var content = new StringContent(serialized, Encoding.UTF8, "application/json");

            await _apiService.PutHttpAsync("api/workpaperitems/updatestatusbulk", content);
        }

        public async Task RolloverWorkpaperItems(IEnumerable<AutoInsertRecord> records, Guid previousWorkpaperId, Guid newWorkpaperId)
        {
            // Each record becomes a pair that maps the ref of its imported record to the ref of
            // its destination record, sent together with the previous and new workpaper ids.
            var serialized = JsonConvert.SerializeObject(new
            {
                PreviousWorkpaperId = previousWorkpaperId,
                NewWorkpaperId = newWorkpaperId,
                WorkpaperItems = records.Select(r => new
                {
                    Previous = r.ImportRecord.Ref,
                    New = r.DestinationRecord.Ref
                }).ToArray()
            });

            var content = new StringContent(serialized, Encoding.UTF8, "application/json");

            await _apiService.PutHttpAsync("api/workpaperitems/rollover", content);
        }

        public async Task<List<WorkpaperItemCount>> GetItemCountBySheet(Guid workbookId)
        {
            var endPoint = EndPoint + "/byworkbook/unresolved/" + workbookId;

            // Any failure, including network or deserialisation errors, yields an empty list, so
            // callers cannot tell "no items" from "request failed".
            try
            {
                var item = await _apiService.GetHttpResponseAsync<List<WorkpaperItemCount>>(endPoint);
                return item;
            }
            catch
            {
                return new List<WorkpaperItemCount>();
            }
        }

        public static void UpdateItemCountList(Workbook workbook, List<WorkpaperItemCount> list)
        {
            Worksheet workpaperItemsCount = null;

            try
            {
                // Only a workbook that has the counts sheet is written to; otherwise the method
                // does nothing except release the reference.
                workpaperItemsCount = workbook.GetSheetFromName("HNSW_ItemsCount");

                if (workpaperItemsCount != null)
                {
                    // Each count becomes one row of four columns (sheet id, unresolved, resolved,
                    // total), pasted starting at row 2, column 1.
                    RangeUtils.PasteArrayIntoRange(workpaperItemsCount, 2, 1, list.To2DArray(
                        i => i.SheetId,
                        i => i.Unresolved,
                        i => i.Resolved,
                        i => i.Total
                    ));

                    // The argument is the last row just written: three counts fill rows 2 to 4, so
                    // 4 is passed.
                    workpaperItemsCount.DeleteWorksheetRows(list.Count + 1);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failed count refresh never reaches the
                // caller.
                Log.Error(ex, "Error updating item count list");
            }
            finally
            {
                // This runs on both success and failure, so the COM reference to the sheet is
                // always handed to ComHelper.
                ComHelper.ReleaseCom(ref workpaperItemsCount, "sheet", true);
            }
        }
    }
}
