/*
 * Lets an object report its change state, which is nullable and may be unset.
 */
namespace Workpapers.Next.Core.Base
{
    public enum ObjectState
    {
        Unchanged, Added, Modified, Deleted
    }

    public interface IObjectWithState
    {
        ObjectState? State { get; }
    }
}
