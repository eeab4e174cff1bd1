/*
 * Binder setup wizard progress stored in a byte; zero, the default, is unnamed.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum BinderSetupWizardStatus : byte
    {
        SourceSelected = 1,
        Complete = 2
    }
}
