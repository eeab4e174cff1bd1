/*
 * Lets a model be read and written as one string value.
 */
namespace Workpapers.Central.Model.Base
{
    public interface ISimpleOrComplexModel : IModel
    {
        void SetSimpleValue(string value);

        string GetSimpleValue();
    }
}
