using System.Threading.Tasks;
using Workpapers.Next.Services;

namespace Workpapers.Next.Model
{
    /// <summary>
    /// The firm's work-in-progress jobs kept by the web API.
    /// </summary>
    public static class WipJobRepository
    {
        /// <summary>
        /// The path of the workbook of the job archived under the id.
        /// </summary>
        public static Task<string> GetFilePath(string archiveId)
        {
            return new ApiService().GetHttpResponseAsync<string>($"api/wipjobs/{archiveId}/filepath");
        }
    }
}
