using Workpapers.Next.Core.Interfaces;

namespace Workpapers.Next.Core.Base
{
    /// <summary>
    /// Base of every entity the repositories hold: an Id of a value type and the domain events
    /// raised on it.
    /// </summary>
    public abstract class Entity<TId> : IEntity<TId> where TId : struct
    {
        public TId Id { get; protected set; }

        public DomainEventsCollection DomainEvents { get; } = new DomainEventsCollection();
    }
}
