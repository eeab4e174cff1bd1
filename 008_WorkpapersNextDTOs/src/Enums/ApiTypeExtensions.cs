/*
 * Treats the ApiType values Class and Bgl360 as the SMSF types; every other value returns false.
 */
namespace Workpapers.Next.DTOs.Enums
{
	public static class ApiTypeExtensions
	{
		public static bool IsSmsfApiType(this ApiType apiType)
		{
			return apiType == ApiType.Class || apiType == ApiType.Bgl360;
		}
	}
}
