/*
 * A repository for one entity type, with separate read and write queries and add and remove
 * operations.
 */
using System.Linq;

namespace Workpapers.Next.Core.Interfaces
{
    public interface IControlledRepository<T> where T : IEntity
    {
        IQueryable<T> ReadQuery();
        IQueryable<T> WriteQuery();
        void Add(T entity);
        void Remove(T entity);
    }
}
