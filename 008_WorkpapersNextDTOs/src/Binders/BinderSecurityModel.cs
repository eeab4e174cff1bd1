/*
 * Adds four role assignments, each a SettableValue<Guid>, and a list of binder users to the
 * general binder update fields.
 */
using System;
using System.Collections.Generic;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderSecurityModel : BinderUpdateModel
    {
        public SettableValue<Guid> PartnerId { get; set; }
        public SettableValue<Guid> ManagerId { get; set; }
        public SettableValue<Guid> ReviewerId { get; set; }
        public SettableValue<Guid> PreparerId { get; set; }
        public IEnumerable<BinderUserModel> BinderUsers { get; set; }
    }
}
