/*
 * Handles one domain event type by taking the event instance.
 */
namespace Workpapers.Next.Core.Interfaces
{
    public interface IHandle<T> where T : IDomainEvent
    {
        void Handle(T args);
    }
}
