/*
 * Lets a view hold a selection result that callers can read or replace.
 */
using Workpapers.Next.Model;

namespace Workpapers.Next.Common
{
    internal interface IWorkpaperResultUi
    {
        WorkpaperSelectionResult SelectionResult { get; set; }
    }
}
