/*
 * A unit of work that commits changes, optionally tagged with a user name, or abandons them.
 */
using System.Threading.Tasks;

namespace Workpapers.Next.Core.Interfaces
{
    public interface IUnitOfWork
    {
        Task Commit(string userName = null);
        Task CommitVolatileEntriesOnly(string userName = null);

        void Abandon();
    }
}
