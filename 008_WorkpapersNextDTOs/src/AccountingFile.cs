/*
 * Carries an accounting file's identifier, display name, location and the entity type it is filed
 * under.
 */
namespace Workpapers.Next.DTOs
{
	public class AccountingFile
	{
		public string FileId { get; set; }
		public string FileName { get; set; }
		public string Uri { get; set; }
		public WorkpaperEntityType WorkpaperEntityType { get; set; }
	}
}
