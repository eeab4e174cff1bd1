/*
 * Wraps a payload of any type T as Data; the parameterless constructor leaves Data at default(T).
 */
namespace Workpapers.Next.DTOs
{
	public class StandardRequest<T>
	{
		public T Data { get; set; }

		public StandardRequest() { }
		public StandardRequest(T data)
		{
			Data = data;
		}
	}
}
