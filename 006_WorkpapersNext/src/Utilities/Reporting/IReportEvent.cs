/*
 * A report event carries a name and a settable flag marking it valid.
 */
namespace Workpapers.Next.Utilities.Reporting
{
    public interface IReportEvent
    {
        string EventName { get; set; }

        bool ValidEvent { get; set; }
    }
}
