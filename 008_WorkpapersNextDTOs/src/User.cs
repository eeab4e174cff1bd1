/*
 * Describes a user with name, email, firm, office, roles and account flags, and derives display
 * text from the name.
 */
using System;
using System.Collections.Generic;

namespace Workpapers.Next.DTOs
{
	public class User
	{
		public Guid Id { get; set; }
		public string GivenName { get; set; }
		public string Surname { get; set; }
		public string Email { get; set; }
		/// <summary>
		/// Plain concatenation treats null as empty, so GivenName "Ann" with a null Surname gives
		/// "Ann ", and two null names give a single space.
		/// </summary>
		public string FullName => GivenName + " " + Surname;
		/// <summary>
		/// Takes the first character of each non-empty name, so "Ann" and "Lee" give "AL", and a
		/// name that is not set adds nothing.
		/// </summary>
		public string Initials => (string.IsNullOrEmpty(GivenName) ? string.Empty : GivenName[0].ToString())
								+ (string.IsNullOrEmpty(Surname) ? string.Empty : Surname[0].ToString());
		public Guid? GalsaLiaIdentityUserId { get; set; }
		public Guid FirmId { get; set; }
		public bool Administrator { get; set; }
		public IEnumerable<Role> Roles { get; set; }
		public bool Inactive { get; set; }
		public bool InvitePending { get; set; }
		public bool InviteExpired { get; set; }
		public Guid? OfficeId { get; set; }
		public Office Office { get; set; }
		public Firm Firm { get; set; }

		/// <summary>
		/// Returns FullName, so it has the same spacing when a name is missing.
		/// </summary>
		public override string ToString()
		{
			return FullName;
		}
	}
}
