/*
 * Pairs an array of binder ids with a single BinderSecurityModel.
 */
using System;

namespace Workpapers.Next.DTOs.Binders
{
    public class BulkBinderUpdateModel
    {
        public Guid[] Ids { get; set; }
        public BinderSecurityModel Model { get; set; }
    }
}
