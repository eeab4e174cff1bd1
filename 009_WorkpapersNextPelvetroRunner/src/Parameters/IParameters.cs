/*
 * Holds the TempFilePath member that every verb parameter class here implements.
 */
namespace Workpapers.Next.PelvetroRunner.Parameters
{
    internal interface IParameters
    {
        string TempFilePath { get; set; }
    }
}
