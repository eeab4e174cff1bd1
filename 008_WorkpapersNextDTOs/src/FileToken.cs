/*
 * Ties a Guid token to a file's id and name, stamped with the date it was created.
 */
using System;

namespace Workpapers.Next.DTOs
{
	public class FileToken
	{
		public Guid Id { get; set; }
		public string FileId { get; set; }
		public string FileName { get; set; }
		public DateTime CreatedDate { get; set; }
	}
}
