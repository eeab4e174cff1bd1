using System;
using System.Collections.Generic;
using Workpapers.Next.Core.Enums;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Clients
{
    /// <summary>
    /// Client data sent in from the front end to create or update a client.
    /// </summary>
    public class ClientModel
    {

        /// <summary>
        /// Title and salutation are kept as sent, with no checks here.
        /// </summary>
        public string Title { get; set; }

        public string Salutation { get; set; }

        /// <summary>
        /// Contact's first name
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// Contact's surname
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// Legal name of entitiy
        /// </summary>
        public string LegalName { get; set; }

        /// <summary>
        /// Trading name of entitiy
        /// </summary>
        public string TradingName { get; set; }


        /// <summary>
        /// Contact's email address
        /// </summary>
        public string Email { get; set; }


        /// <summary>
        /// Contact's phone number
        /// </summary>
        public string Telephone { get; set; }


        /// <summary>
        /// Contact's mobile number
        /// </summary>
        public string Mobile { get; set; }


        /// <summary>
        /// Contact's fax number
        /// </summary>
        public string Fax { get; set; }

        /// <summary>
        /// Client code
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Type of client - enterprise, group, personal
        /// </summary>
        public EntityType EntityTypeId { get; set; }

        /// <summary>
        /// True if the client is not to appear in general selection
        /// </summary>
        public bool Inactive { get; set; }

        /// <summary>
        /// For entities, if set, this is the client id of the parent of this entity's group
        /// </summary>
        public Guid? ParentClientId { get; set; }

        /// <summary>
        /// For entities, if true, this is a virtual parent client for a group
        /// </summary>
        public bool IsVirtualParent { get; set; }


        /// <summary>
        /// For entities, if set, this is the name of the group.  A virtual parent client is created for the group.  
        /// </summary>
        public string GroupName { get; set; }


        /// <summary>
        /// For entities, this is the ACN.  For Group's, this is the ARBN
        /// </summary>
        public SettableValue<string> BusinessNumber { get; set; }

        /// <summary>
        /// For entities, this will be an NZ Company Number.
        /// </summary>
        public SettableValue<string> IncorporationNumber { get; set; }

        /// <summary>
        /// ATO Unique ID.  This is allocated and issued by the ATO.  This is returned by Business Person API queries to ABR
        /// </summary>

        public SettableValue<string> TaxNumber { get; set; }

        /// <summary>
        /// The team that the client belongs to
        /// </summary>
        public Guid? TeamId { get; set; }

        /// <summary>
        /// The client's main/default office
        /// </summary>
        public Guid OfficeId { get; set; }

        /// <summary>
        /// ATF Includes don't use for MemberOnly at this stage, nor GST types yet.
        /// </summary>
        public Jurisdiction? PrimaryJurisdiction { get; set; }

        /// <summary>
        /// The partner user for this client - having to specify partner and manager so the selection model in the dialog works.  Would be better for it to be a client selection.
        /// </summary>
        public Guid? PartnerId { get; set; }

        /// <summary>
        /// The manager user for this client - having to specify partner and manager so the selection model in the dialog works.  Would be better for it to be a client selection.
        /// </summary>
        public Guid? ManagerId { get; set; }

        /// <summary>
        /// True if the client is on the firm's restricted list
        /// </summary>
        public bool Restricted { get; set; }

        /// <summary>
        /// The address and bank details of the registered office.
        /// </summary>
        public AddressDto RegisteredOffice { get; set; }

        /// <summary>
        /// The address and bank details of the principal place of business. 
        /// </summary>
        public AddressDto PrincipalPlaceOfBusiness { get; set; }

        /// <summary>
        /// The address and bank details of the postal address. 
        /// </summary>
        public AddressDto PostalAddress { get; set; }


        /// <summary>
        /// The address and bank details of the residential address. 
        /// </summary>
        public AddressDto ResidentialAddress { get; set; }

        /// <summary>
        /// Users to assign to the client; ClientDto returns them as Users.
        /// </summary>
        public List<Guid> UserIds { get; set; }

    }
}
