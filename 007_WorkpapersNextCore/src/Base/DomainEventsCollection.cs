namespace Workpapers.Next.Core.Base
{
    /// <summary>
    /// The domain events an entity has raised.
    /// </summary>
    public class DomainEventsCollection
    {
    }
}
