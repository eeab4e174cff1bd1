/*
 * Create request adding optional binder and binder column ids to the update fields.
 */
using System;

namespace Workpapers.Next.DTOs.Workpapers.SourceData
{
	public class TransientAccountPropertiesCreateModel : TransientAccountPropertiesUpdateModel
	{
		public Guid? BinderId { get; set; }
		public Guid? BinderColumnId { get; set; }
	}
}
