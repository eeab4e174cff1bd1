/*
 * Holds a client's identity, tax numbers, entity type and contact details, and tags each property
 * with a Description key.
 */
using System.ComponentModel;

namespace Workpapers.Next.DTOs
{
	public class ClientDetail
	{
		[Description("Cl_FileId")]
		public string FileId { get; set; }

		/// <summary>
		/// Read-only and computed, so it always equals Name and cannot be set separately.
		/// </summary>
		[Description("Cl_FileName")]
		public string FileName => Name;

		[Description("Cl_Name")]
		public string Name { get; set; }

		[Description("Cl_Code")]
		public string ClientCode { get; set; }

		[Description("Cl_ABNTFN")]
		public string ABN { get; set; }

		/// <summary>
		/// Uses the same Description key as ABN, so the two properties carry identical keys.
		/// </summary>
		[Description("Cl_ABNTFN")]
		public string TFN { get; set; }

		[Description("Cl_EntityType")]
		public WorkpaperEntityType WorkpaperEntityType { get; set; }

		[Description("Cl_Contact")]
		public string ContactName { get; set; }

		[Description("Cl_Phone")]
		public string Telephone { get; set; }

		[Description("Cl_Email")]
		public string Email { get; set; }
	}
}
