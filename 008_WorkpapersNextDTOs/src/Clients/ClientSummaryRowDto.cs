/*
 * Per-client binder counts: how many binders are in progress and whether any binders exist.
 */
using System;

namespace Workpapers.Next.DTOs.Clients 
{
    public class ClientSummaryRowDto {

        public Guid ClientId { get; set; }

        public int BindersInProgress { get; set; }

        public bool HasBinders { get; set; }
    }
}
