/*
 * Carries the one value sent with a binder activation: its last known path.
 */
namespace Workpapers.Next.DTOs.Binders
{
    public class BinderActivationModel
    {
        public string LastKnownPath { get; set; }
    }
}
