/*
 * Two interfaces for entities tied to a Dataverse record: the primitive one exposes only the
 * Dataverse id and version, and the full one adds identity, an inactive flag and the link and
 * archive operations.
 */
using System;

namespace Workpapers.Next.DTOs.Dataverse
{
    /// <summary>
    /// Contains only the primitive members of DataverseLinkedEntityInterface
    /// </summary>
    public interface IDataverseLinkedEntityPrimitive
    {
        Guid? DataverseId { get; }
        int DataverseVersion { get; }
    }

    public interface IDataverseLinkedEntity : IDataverseLinkedEntityPrimitive
    {
        Guid Id { get; }
        string Code { get; }

        void LinkToDataverse(Guid dataverseId);
        void Archive(bool fromDataverse = false);
        bool Inactive { get; }
    }
}
