/*
 * The smallest contract for a domain event, exposing when it occurred.
 */
using System;

namespace Workpapers.Next.Core.Interfaces
{
    public interface IDomainEvent
    {
        DateTime DateTimeOccurred { get; }
    }
}
