using System;
using System.Text.Json.Serialization;

using Workpapers.Next.DTOs.Users;

namespace Workpapers.Next.DTOs.Binders
{
    /// <summary>
    /// CanApprove has a private setter. System.Text.Json does not use non-public setters unless the
    /// property is marked JsonInclude, so it is marked JsonInclude to be read on deserialization.
    /// </summary>
    public class BinderUserDto
    {
        public UserUltraLightDto User { get; set; }
        public BinderUltraLightDto Binder { get; set; }
        [JsonInclude]
        public bool CanApprove { get; private set; }
    }

    /// <summary>
    /// CanApprove defaults to false when omitted.
    /// </summary>
    public class BinderUserModel
    {
        public Guid BinderId { get; set; }
        public Guid UserId { get; set; }
        public bool CanApprove { get; set; } = false;
    }
}
