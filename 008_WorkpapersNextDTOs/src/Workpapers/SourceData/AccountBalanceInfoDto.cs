/*
 * Groups account balances for one binder and an optional source with the rendered columns and
 * swinging behaviour; Balances is initialised to an empty list rather than null.
 */
using System;
using System.Collections.Generic;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Workpapers.SourceData
{
	public class AccountBalanceInfoDto
	{
		public Guid BinderId { get; set; }

		public Guid? SourceId { get; set; }

		public SwingingBehaviour SwingingBehaviour { get; set; }

		public List<RenderedColumnDto> Columns { get; set; }

		public List<AccountBalancesDto> Balances { get; set; } = new List<AccountBalancesDto>();
	}
}
