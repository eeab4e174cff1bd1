/*
 * Holds per-firm add-in options, keyed by FirmId.
 */
using System;

namespace Workpapers.Next.DTOs
{
	public class FirmOptions
	{
		public Guid	FirmId { get; set; }
		public bool OptionOpenAtHomeOrIndex { get; set; }

		[Obsolete("Since add-in 2.2.1.x this is no longer used, it is available to all firms")]
		public bool AutoInsertFeature { get; set; }

		/// <summary>
		/// This is a get-only property with an initializer, so every instance reports true and no
		/// caller can set it.
		/// </summary>
		[Obsolete("Old versions of the Workpapers Addin from 2.2.0.53 down look at this attribute, it is now automatically set to true")]
		public bool CanAccessXPA { get; } = true;
	}
}
