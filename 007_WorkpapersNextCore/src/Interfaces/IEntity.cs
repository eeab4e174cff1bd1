/*
 * Every entity exposes its domain events, and the generic form adds an Id that must be a value
 * type.
 */
using Workpapers.Next.Core.Base;

namespace Workpapers.Next.Core.Interfaces
{
    public interface IEntity
    {
        DomainEventsCollection DomainEvents { get; }
    }

    public interface IEntity<TId> : IEntity where TId : struct
    {
        TId Id { get; }
    }
}
