/*
 * Source account as referenced from a journal line; its setters normalise text as it is assigned,
 * so empty strings are stored as null.
 */
using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Cirrus.Journals
{
    public class CirrusSourceAccountInJournalModel
    {
        private string _sourceAccountSystemId;
        private string _accountNo;
        private string _accountName;

        public Guid? Id { get; set; }

        public string SourceAccountSystemId
        {
            get => _sourceAccountSystemId;
            // Null or empty becomes null; any other value is kept as given, with no trimming.
            set => _sourceAccountSystemId = string.IsNullOrEmpty(value) ? null : value;
        }
        public string Description { get; set; }

        public string AccountNo
        {
            get => _accountNo;
            // Empty becomes null and trailing whitespace is cut, e.g. "1000  " is stored as
            // "1000"; a value of only spaces trims to an empty string, not null.
            set => _accountNo = string.IsNullOrEmpty(value) ? null : value.TrimEnd();
        }

        public string AccountName
        {
            get => _accountName;
            // Same rule as AccountNo.
            set => _accountName = string.IsNullOrEmpty(value) ? null : value.TrimEnd();
        }
        public Classification Classification { get; set; }

        public int? AccountTypeId { get; set; }
    }
}
