/*
 * Wraps one page of records with its paging counts; every value is get-only, set once by the
 * constructor and stored exactly as passed, without checks.
 */
namespace Workpapers.Next.DTOs.Dataverse
{
    public class PagedResponse<T>
    {
        public T[] Records { get; }

        public int RecordsCount { get; }

        public int Page { get; }

        public int Pages { get; }

        public int PageSize { get; }

        public PagedResponse(T[] records, int recordsCount, int page, int pages, int pageSize)
        {
            Records = records;
            Page = page;
            Pages = pages;
            RecordsCount = recordsCount;
            PageSize = pageSize;
        }
    }
}
