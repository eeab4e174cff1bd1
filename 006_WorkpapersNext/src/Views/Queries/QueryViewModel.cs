/*
 * View model built from a Query, though its constructor keeps nothing from the query.
 */
using Workpapers.Next.Views.Base;

namespace Workpapers.Next.Views.Queries
{
    public class QueryViewModel : ViewModelBase
    {
        public QueryViewModel(Query query)
        {
        }
    }
}
