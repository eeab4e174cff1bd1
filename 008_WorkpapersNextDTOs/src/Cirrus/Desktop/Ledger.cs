/*
 * One ledger line: date, journal, description, classification, account number and name, and
 * balance.
 */
using System;

namespace Workpapers.Next.DTOs.Cirrus.Desktop
{
    public class Ledger
    {
        public DateTime Date { get; set; }
        public Journal Journal { get; set; }
        public string Description { get; set; }
        public string ClassificationId { get; set; }
        /// <summary>
        /// Hides the number when it equals the name, e.g. AccountNo Sales with AccountName Sales
        /// gives null; otherwise the number is returned as stored.
        /// </summary>
        public string DisplayAccountNo => AccountNo == AccountName ? null : AccountNo;
        public string AccountNo { get; set; }
        public string AccountName { get; set; }
        public decimal Balance { get; set; }
    }
}
