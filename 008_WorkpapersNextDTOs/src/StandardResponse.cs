/*
 * Wraps a payload of type T with optional paging information.
 */
namespace Workpapers.Next.DTOs
{
	public class StandardResponse<T>
	{
		public T Data { get; set; }
		public int? Page { get; set; }
		public int? Pages { get; set; }
		public int? RecordsCount { get; set; }

		public StandardResponse() { }
		public StandardResponse(T data)
		{
			Data = data;
		}
		/// <summary>
		/// This is the only constructor that sets paging; with the other two, Page, Pages and
		/// RecordsCount stay null.
		/// </summary>
		public StandardResponse(T data, int page, int pages, int recordsCount)
		{
			Data = data;
			Page = page;
			Pages = pages;
			RecordsCount = recordsCount;
		}
	}
}
