namespace Workpapers.Central.Model.Base
{
    /// <summary>
    /// Marks the classes that make up the central model.
    /// </summary>
    public interface IModel
    {
    }
}
