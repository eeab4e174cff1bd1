/*
 * Builds a new target from a source, contravariant in the source and covariant in the target.
 */
namespace Workpapers.Next.Core.Interfaces
{
    public interface IMapToNew<in TSource, out TTarget>
    {
        TTarget Map(TSource source);
    }
}
