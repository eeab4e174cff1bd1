/*
 * Account reference holding an identifier, a numeric account number and a name.
 */
using System;

namespace Workpapers.Next.DTOs.Cirrus.Desktop
{
    public class Account
    {
        public Guid Id { get; set; }

        public int AccountNo { get; set; }
        public string Name { get; set; }
    }
}
