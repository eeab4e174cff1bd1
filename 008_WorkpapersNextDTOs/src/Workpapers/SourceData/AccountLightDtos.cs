using System;

namespace Workpapers.Next.DTOs.Workpapers.SourceData
{
    /// <summary>
    /// Number and name of an account; each account shape adds its own Id.
    /// </summary>
    public class AccountUltraLightDto
    {
        public string AccountNo { get; set; }
        public string AccountName { get; set; }
    }

    /// <summary>
    /// Standard account ids are Guid, read by HeaderMatchModel.
    /// </summary>
    public class StandardAccountLightDto : AccountUltraLightDto
    {
        public Guid Id { get; set; }
    }

    /// <summary>
    /// A standard account of a template, set on a matching rule by TemplateStandardAccountId.
    /// </summary>
    public class TemplateStandardAccountDto : StandardAccountLightDto
    {
    }

    /// <summary>
    /// The transient properties stored for an account: the fields it was created with.
    /// </summary>
    public class TransientAccountPropertiesDto : TransientAccountPropertiesCreateModel
    {
    }

    /// <summary>
    /// Marks an account shape that carries a swinging account.
    /// </summary>
    public interface ISwingingAccount
    {
    }
}
