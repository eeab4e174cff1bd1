using System.Collections.Generic;
using System.Linq;
using Workpapers.Next.Core.Interfaces;

namespace Workpapers.Next.Core.Base
{
    /// <summary>
    /// The domain events an entity has raised, in the order raised, until they are dispatched.
    /// </summary>
    public class DomainEventsCollection : IEnumerable<IDomainEvent>
    {
        private readonly List<IDomainEvent> _events = new List<IDomainEvent>();

        public void Add(IDomainEvent domainEvent)
        {
            _events.Add(domainEvent);
        }

        /// <summary>
        /// Hands every pending event of type T to the handler and removes those events; events of
        /// other types stay pending.
        /// </summary>
        public void Dispatch<T>(IHandle<T> handler) where T : IDomainEvent
        {
            var matching = _events.OfType<T>().ToList();
            foreach (var domainEvent in matching)
            {
                handler.Handle(domainEvent);
                _events.Remove(domainEvent);
            }
        }

        public IEnumerator<IDomainEvent> GetEnumerator() => _events.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
