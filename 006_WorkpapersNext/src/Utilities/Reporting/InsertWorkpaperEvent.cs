/*
 * Usage event named InsertWorkpaper that carries the inserted workpaper type and the product
 * number read from AppState when the event is built.
 */
using Workpapers.Next.Common;

namespace Workpapers.Next.Utilities.Reporting
{
    public class InsertWorkpaperEvent : ReportEventBase
    {
        public InsertWorkpaperEvent(WorkpaperType workpaperType) : base("InsertWorkpaper")
        {
            ProductId = AppState.ProductNumber;
            WorkpaperType = workpaperType;
        }

        public WorkpaperType WorkpaperType { get; }
        public int ProductId { get; }
    }
}
