/*
 * Service account access stored in a byte from 1, with lower-case display text.
 */
using System.ComponentModel;

namespace Workpapers.Next.DTOs.Enums
{
    public enum ServiceAccountRole : byte
    {
        [Description("read access")]
        ReadAccess = 1,

        [Description("write access")]
        WriteAccess = 2
    }
}
