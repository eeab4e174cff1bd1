/*
 * Adds list-view figures to a workpaper, plus search text built from the workpaper's fields.
 */
namespace Workpapers.Next.DTOs
{
	public class WorkpaperDetails
	{
		/// <summary>
		/// Reads the workpaper once, so later changes to it are not reflected here. Null fields
		/// become empty text, so ClientCode "A1" with no name gives "A1 ", and passing a null
		/// workpaper throws.
		/// </summary>
		public WorkpaperDetails(Workpaper workpaper)
		{
			ClientSearch = $"{workpaper.ClientCode} {workpaper.ClientName}";
			PersonSearch = $"{workpaper.Partner} {workpaper.Manager} {workpaper.Preparer}";
		}
		public string ProductName { get; set; }
		public int OutstandingItems { get; set; }
		public int AllItems { get; set; }
		public string ClientSearch { get; set; }
		public string PersonSearch { get; set; }
	}
}
