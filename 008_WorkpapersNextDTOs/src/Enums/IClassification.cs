/*
 * Exposes a read-only Classification for any type that carries one.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public interface IClassification
    {
        Classification Classification { get; }
    }
}
