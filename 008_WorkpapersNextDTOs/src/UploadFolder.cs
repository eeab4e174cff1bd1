/*
 * Lists upload folders, each tagged with a lowercase Description attribute that can be read to get
 * its folder name.
 */
using System.ComponentModel;

namespace Workpapers.Next.DTOs
{
    public enum UploadFolder
    {
        [Description("document")]
        Document,
        [Description("temp")]
        Temp,
        [Description("binder")]
        Binder,
        [Description("rollover")]
        RollOver
    }
}
