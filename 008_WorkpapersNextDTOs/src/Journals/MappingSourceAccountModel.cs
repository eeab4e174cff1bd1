/*
 * Carries a source account used when mapping journal lines, with its id, parent, account type and
 * classification details. The setters for the system id, number and name store empty strings as
 * null. The copy constructor goes through those setters, so copied values are normalized the same
 * way.
 */
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Interfaces;

namespace Workpapers.Next.DTOs.Journals
{
    public class MappingSourceAccountModel : ISourceAccountExternalMapping, IAccountNameMapping
    {
        private string _sourceAccountSystemId;
        private string _accountNo;
        private string _accountName;

        public Guid? Id { get; set; }

        public string SourceAccountSystemId
        {
            get => _sourceAccountSystemId;
            // Not trimmed, unlike the number and name.
            set => _sourceAccountSystemId = string.IsNullOrEmpty(value) ? null : value;
        }

        public string AccountNo
        {
            get => _accountNo;
            // Trailing whitespace is trimmed, so "4000  " is stored as "4000"; whitespace-only
            // input trims to an empty string rather than null.
            set => _accountNo = string.IsNullOrEmpty(value)
                ? null
                : value.TrimEnd();
        }

        public string AccountName
        {
            get => _accountName;
            set => _accountName = string.IsNullOrEmpty(value)
                ? null
                : value.TrimEnd();
        }

        public Guid? ParentId { get; set; }
        public string ParentSourceAccountSystemId { get; set; }
        public int? AccountTypeId { get; set; }

        public AccountClass? AccountClass { get; set; }

        public AccountTypeMode AccountTypeMode { get; set; }
        public Classification Classification { get; set; }
        public RiskPriority RiskPriority { get; set; }
        public LedgerSide LedgerSide { get; set; }
        public string Description { get; set; }

        public MappingSourceAccountModel()
        {
            // Default Constructor
        }

        public MappingSourceAccountModel(ISourceAccountExternalMapping map)
        {
            SourceAccountSystemId = map.SourceAccountSystemId;
            AccountNo = map.AccountNo;
            AccountName = map.AccountName;
        }

        public override string ToString()
        {
            // A null number or name concatenates as empty, so an account with only the name
            // "Sales" gives " Sales".
            return AccountNo + " " + AccountName;
        }
    }
}
