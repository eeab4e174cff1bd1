/*
 * Exposes a single parameterless Activate call that a caller can make on the view.
 */
namespace Workpapers.Next.Views
{
    internal interface IDeferredActivate
    {
        void Activate();
    }
}
