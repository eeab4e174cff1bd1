/*
 * Current or non-current, numbered from 1, so zero matches no member.
 */
using System.ComponentModel;

namespace Workpapers.Next.DTOs.Enums
{
    public enum CurrentClassification : byte
    {
        Current = 1,
        [Description("Non-Current")] NonCurrent = 2
    }
}
