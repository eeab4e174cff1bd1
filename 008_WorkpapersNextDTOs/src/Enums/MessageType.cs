/*
 * Marks a message as user-written (0, the default) or system-generated (1).
 */
namespace Workpapers.Next.DTOs.Enums
{
	public enum MessageType
	{
		User,
		System
	}
}
