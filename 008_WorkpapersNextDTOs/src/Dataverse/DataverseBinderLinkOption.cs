/*
 * Chooses how a Dataverse link is handled on binder creation: automatically, after a prompt, or
 * disabled, with Automatically as the zero default.
 */
using System.ComponentModel;

namespace Workpapers.Next.DTOs.Dataverse
{
    public enum DataverseBinderLinkOption
    {
        [Description("Automatically on Binder Creation")]
        Automatically = 0,

        [Description("Prompt on Binder Creation")]
        Prompt = 1,

        Disabled = 2
    }
}
