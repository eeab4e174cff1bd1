namespace Workpapers.Next.DTOs.Interfaces
{
    /// <summary>
    /// Implemented by models.
    /// Facilitates common manipulation of objects in view.
    /// </summary>
    public interface IMatterText
    {
        /// <summary>
        /// Text shared by matter models so views can handle them the same way.
        /// </summary>
        string Title { get; set; }
        string Description { get; set; }
    }
}
