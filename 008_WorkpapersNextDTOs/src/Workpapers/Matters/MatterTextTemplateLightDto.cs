/*
 * Compact matter text template view: id, firm flag, name, and the title and description exposed
 * through IMatterText.
 */
using System;
using Workpapers.Next.DTOs.Interfaces;

namespace Workpapers.Next.DTOs.Workpapers.Matters
{
	public class MatterTextTemplateLightDto : IMatterText 
	{
		public Guid Id { get; set; }
    	
		public bool IsFirm { get; set; }

		public string Name { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
	}
}
