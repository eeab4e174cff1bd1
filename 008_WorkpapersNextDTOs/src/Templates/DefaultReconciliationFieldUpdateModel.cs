/*
 * Update input for a default reconciliation field, found by its Guid Id and given a new Name.
 */
using System;

namespace Workpapers.Next.DTOs.Templates
{
    public class DefaultReconciliationFieldUpdateModel
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }

}
