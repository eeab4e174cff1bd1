/*
 * Holds a client account's tax file number and business number identifiers with its transaction
 * list, which stays null until it is assigned.
 */
using System.Collections.Generic;
using Workpapers.Central.Model.Base;

namespace Workpapers.Central.Model.Tax
{
    public class ClientAccountDetail : IModel
    {
        public string IdentifiersTaxFileNumberIdentifier { get; set; }
        public string IdentifiersAustralianBusinessNumberIdentifier { get; set; }
     
        public List<ClientAccountTransaction> Transactions { get; set; }
    }
}
