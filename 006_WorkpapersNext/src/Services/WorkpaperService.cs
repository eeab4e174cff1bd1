/*
 * Keeps each workbook linked to a workpaper record on the server. The id lives in the workbook's
 * properties sheet under "BF_WorkpaperId" and is mirrored in the workbook's WorkbookConfig.
 * CreateWorkpaperId posts the details that GetDetails reads from named ranges, then stores the
 * returned id in both places. UpdateDetails and UpdateStatus reuse an existing id or create one
 * first, and the id readers and updaters return early or null when AppState.UseCloud is false.
 * Every request goes through one shared static ApiService.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.Model;
using Newtonsoft.Json;

namespace Workpapers.Next.Services
{
    public static class WorkpaperService
    {
        private const string EndPoint = "api/workpapers";

        private static readonly ApiService ApiService = new ApiService();

        public static Guid? GetWorkpaperId(Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            if (!AppState.UseCloud)
                return null;

            try
            {
                // The method returns null outside cloud mode, when the property is missing or not
                // a GUID, when it is the empty GUID, or when reading the sheet throws; only a
                // real, non-empty id comes back.
                var propertyId = PropertyUtils.GetValueFromPropertiesSheet<string>(workbook, "BF_WorkpaperId");
                
                if (Guid.TryParse(propertyId, out var guid) && guid != default(Guid)) 
                    return guid;

                return null;
            }
            catch
            {
                return null;
            }
            
        }

        public static Guid? GetWorkpaperId(RangeValueCollectionCache properties)
        {
            if (!AppState.UseCloud)
                return null;

            try
            {
                // This follows the same rules as the workbook overload, but reads from a cached
                // range-value collection instead of the sheet.
                if (Guid.TryParse(properties.GetValue<string>("BF_WorkpaperId"), out var guid) && guid != default(Guid))
                    return guid;

                return null;
            }
            catch
            {
                return null;
            }
        }

        public static void ResetWorkpaperId(Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            // Only a Yes answer changes anything, and the change itself is RemoveWorkpaperId.
            if (MessageBox.Show("This action will clear all Workpaper Items in this file and re-set the workbook’s unique identification number which controls both workpapers items and the status of the workbook on the firm’s SmartWorkpaper dashboard.  Are you sure you want to do this?", "Confirm", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                RemoveWorkpaperId(workbook);
            }
        }

        /// <summary>
        /// Registers the workbook with the service and stores the returned id both in the
        /// properties sheet and in the workbook's WorkbookConfig.
        /// </summary>
        public static async Task<Guid> CreateWorkpaperId(Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            // GetDetails throws when login fails, so a logged-out user gets no request and no
            // stored id.
            var workpaper = await GetDetails(workbook);

            Guid id;

            try
            {
                var serialized = JsonConvert.SerializeObject(workpaper);
                var content = new StringContent(serialized, Encoding.UTF8, "application/json");

                id = await ApiService.PostHttpResponseAsync<Guid>(EndPoint, content);
            }
            catch (Exception ex)
            {
                // When there is an inner exception, this rethrows with the inner message as the
                // new message and keeps the original as its inner exception; otherwise the
                // original is rethrown unchanged.
                if (ex.InnerException != null)
                    throw new Exception(ex.InnerException.Message, ex);

                throw;
            }

            // The id is stored only after the post succeeds, in both places: GetWorkpaperId reads
            // the properties sheet, while UpdateDetails reads the config.
            PropertyUtils.SetValueFromPropertiesSheet(id.ToString(), workbook, "BF_WorkpaperId");

            AppState.GetWorkbookConfig(workbook).Id = id;

            return id;
        }

        public static async Task UpdateDetails(Worksheet worksheet)
        {
            if (!AppState.UseCloud)
                return;

            // The worksheet's Parent is cast with as, so a parent that is not a Workbook arrives
            // here as null.
            await UpdateDetails(worksheet.Parent as Microsoft.Office.Interop.Excel.Workbook);
        }

        public static async Task UpdateDetails(Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            if (!AppState.UseCloud)
                return;

            var config = AppState.GetWorkbookConfig(workbook);

            // The config's id, not the properties sheet, decides between creating and updating; an
            // empty id means the workbook was never registered or has been reset.
            if (config.Id == Guid.Empty)
            {
                await CreateWorkpaperId(workbook);
            }
            else
            {
                var workpaper = await GetDetails(workbook, config);
                // GetDetails does not set Id, so it is copied from the config so that the put
                // targets the existing record.
                workpaper.Id = config.Id;

                try
                {
                    var serialized = JsonConvert.SerializeObject(workpaper);
                    var content = new StringContent(serialized, Encoding.UTF8, "application/json");

                    await ApiService.PutHttpResponseAsync<Guid>(EndPoint, content);
                }
                catch (Exception ex)
                {
                    if (ex.InnerException != null)
                        throw new Exception(ex.InnerException.Message, ex);

                    throw;
                }
            }
        }

        public static async Task<WorkpaperStatus?> GetStatusAsync(Guid guid)
        {
            if (!AppState.UseCloud)
                return null;

            // An empty guid returns null without a request; otherwise the status is taken from the
            // fetched workpaper record.
            if (guid == default(Guid))
                return null;

            var endpoint = EndPoint + "/" + guid;

            var result = await ApiService.GetHttpResponseAsync<WorkpaperDto>(endpoint);

            return result.Status;
        }

        public static async Task UpdateStatus(Microsoft.Office.Interop.Excel.Workbook workbook, WorkpaperStatus status)
        {
            if (!AppState.UseCloud)
                return;

            // The id comes from the properties sheet, and is created when absent. Creating also
            // sets the config id, so the UpdateDetails call below updates the record instead of
            // creating a second one.
            var id = GetWorkpaperId(workbook) ?? await CreateWorkpaperId(workbook);
            var request = new StandardRequest<WorkpaperStatus>(status);
            var serialized = JsonConvert.SerializeObject(request);
            var content = new StringContent(serialized, Encoding.UTF8, "application/json");
            var endpoint = EndPoint + "/" + id + "/status";

            // The steps run in order: status put, then details refresh, then protection, so the
            // workbook is only locked or unlocked after the server accepts the status.
            await ApiService.PutHttpAsync(endpoint, content);

            await UpdateDetails(workbook);

            // Only UploadedForFileReview protects the workbook; every other status unprotects it.
            if (status == WorkpaperStatus.UploadedForFileReview)
            {
                workbook.Protect();
            }
            else
            {
                workbook.Unprotect();
            }
        }

        /// <summary>
        /// Gets the workpaper details for either a new one in parameter validation screen or an existing one which has been edited.
        /// </summary>
        private static async Task<WorkpaperDto> GetDetails(Microsoft.Office.Interop.Excel.Workbook workbook, WorkbookConfig workbookConfig = null)
        {
            var workpaper = new WorkpaperDto();

            // Login is checked before any range is read, so nothing is gathered for a failed
            // login.
            if (!await AppState.Login(false))
                throw new Exception("Please login to an active account to perform this action.");

            workpaper.ClientName = RangeUtils.GetRangeValue(workbook, "Cl_Name");
            workpaper.ClientCode = RangeUtils.GetRangeValue(workbook, "Cl_Code");

            // The value is parsed ignoring case; a blank or unknown value leaves entityType at the
            // enum's default (zero) value.
            Enum.TryParse(RangeUtils.GetRangeValue(workbook, "Cl_EntityType"), true, out WorkpaperEntityType entityType);

            workpaper.EntityType = entityType;

            // The passed config is used when given; otherwise it is looked up for the workbook.
            var config = workbookConfig ?? AppState.GetWorkbookConfig(workbook);

            workpaper.ExcelId = config.ProductNumber;
            workpaper.EndDate = GetDate(workbook, "PeriodEndDate");
            workpaper.StartDate = GetDate(workbook, "PeriodStartDate");
            workpaper.LastKnownPath = workbook.FullName;

            var roles = new List<WorkpaperRoleDto>();

            // Only roles whose range holds a non-empty GUID are sent; each range name here matches
            // the one AddRole rebuilds from GetRoleName.
            AddRole(workbook, roles, WorkpaperRoleType.Partner, "Firm_PartnerId");
            AddRole(workbook, roles, WorkpaperRoleType.QualityReviewer, "Firm_ReviewerId");
            AddRole(workbook, roles, WorkpaperRoleType.Preparer, "Firm_PreparerId");

            workpaper.WorkpaperRoles = roles;

            return workpaper;
        }

        private static DateTime? GetDate(Microsoft.Office.Interop.Excel.Workbook workbook, string namedRange)
        {
            try
            {
                var value = RangeUtils.GetRangeValueObject(workbook, namedRange);

                // A null or blank cell gives null rather than a date.
                if (string.IsNullOrEmpty(value?.ToString()))
                    return null;

                // The cell must hold a double (an OLE Automation date serial); any other boxed
                // type throws, and the catch turns that into null.
                var dateTime = DateTime.FromOADate((double)value);

                return dateTime == default(DateTime) ? null : (DateTime?)dateTime;
            }
            catch
            {
                return null;
            }
        }

        private static void AddRole(Microsoft.Office.Interop.Excel.Workbook workbook, ICollection<WorkpaperRoleDto> roles, WorkpaperRoleType roleType, string namedRange)
        {
            // The first gate is that the named range passed in must be non-blank.
            if (string.IsNullOrEmpty(RangeUtils.GetRangeValue(workbook, namedRange)))
                return;

            // The range name is rebuilt from the role: Partner gives "Firm_PartnerId",
            // QualityReviewer gives "Firm_ReviewerId" and Preparer gives "Firm_PreparerId",
            // matching the names the callers pass.
            var roleId = RangeUtils.GetRangeValue(workbook, "Firm_" + GetRoleName(roleType) + "Id");

            if (string.IsNullOrEmpty(roleId))
                return;

            try
            {
                // Text that is not a GUID throws and is swallowed below, and the empty GUID is
                // skipped, so either way that role is left out.
                var guid = new Guid(roleId);

                if (guid != default(Guid))
                {
                    roles.Add(new WorkpaperRoleDto
                    {
                        RoleType = roleType,
                        UserId = guid
                    });
                }
            }
            catch
            {
                //ignored
            }
        }

        private static string GetRoleName(WorkpaperRoleType roleType)
        {
            switch (roleType)
            {
                case WorkpaperRoleType.Partner:
                    return "Partner";

                case WorkpaperRoleType.QualityReviewer:
                    return "Reviewer";

                case WorkpaperRoleType.Preparer:
                    return "Preparer";

                default:
                    // Any other role type gives an empty name, which makes the range name
                    // "Firm_Id".
                    return string.Empty;
            }
        }

        public static void RemoveWorkpaperId(Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            // The id is cleared in both places it is read, so the next UpdateDetails or
            // UpdateStatus registers the workbook afresh.
            PropertyUtils.RemoveValueFromPropertiesSheet(workbook, "BF_WorkpaperId");

            AppState.GetWorkbookConfig(workbook).Id = Guid.Empty;
        }
    }
}
