/*
 * Balances for one source account as an array of nullable values, plus IsSwinging.
 */
using System;

namespace Workpapers.Next.DTOs.Workpapers.SourceData
{

	public class AccountBalancesDto
	{
		public Guid SourceAccountId { get; set; }
		public decimal?[] Balances { get; set; }
		public bool IsSwinging { get; set; }
	}
}
