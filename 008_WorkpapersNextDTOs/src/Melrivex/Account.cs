/*
 * Identifies an account by a Guid, a numeric account number and a name.
 */
using System;

namespace Workpapers.Next.DTOs.Melrivex
{
	public class Account
	{
		public Guid Id { get; set; }
		public int AccountNo { get; set; }
		public string Name { get; set; }
	}
}
