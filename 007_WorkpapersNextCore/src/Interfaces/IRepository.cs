/*
 * Splits data access over Entity<TId> types into read and write sides. Both sides expose queryable
 * tables and locally held collections. The read side adds raw SQL queries, and the write side adds
 * add and remove and takes commit and abandon from IUnitOfWork.
 */
using System.Collections.Generic;
using System.Linq;
using Workpapers.Next.Core.Base;

namespace Workpapers.Next.Core.Interfaces
{
    public interface IReadRepository
    {
        IQueryable<T> Table<T, TId>() where T : Entity<TId> where TId : struct;
        ICollection<T> LocalTable<T, TId>() where T : Entity<TId> where TId : struct;
        /// <summary>
        /// Maps the rows of a raw SQL query to reference type T, and params lets callers pass the
        /// query values inline.
        /// </summary>
        IEnumerable<T> SqlQuery<T>(string query, params object[] parameters) where T : class;
    }

    public interface IWriteRepository : IUnitOfWork
    {
        IQueryable<T> Table<T, TId>() where T : Entity<TId> where TId : struct;
        ICollection<T> LocalTable<T, TId>() where T : Entity<TId> where TId : struct;
        void Add<T, TId>(T entity) where T : Entity<TId> where TId : struct;
        void Remove<T, TId>(T entity) where T : Entity<TId> where TId : struct;
    }
}
