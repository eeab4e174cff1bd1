/*
 * Builds a unique path, named by a new GUID with the given extension, in a "Smart Workpapers"
 * folder under the user's temp directory, using the temp root if that folder cannot be created; no
 * file is created.
 */
using System;
using System.IO;

namespace Workpapers.Next.Utilities
{
    public static class FileUtils
    {
        public static string GetTempFilePathWithExtension(string extension)
        {
            var localTempPath = Path.Combine(Path.GetTempPath(), "Smart Workpapers");
            if (!Directory.Exists(localTempPath))
            {
                try
                {
                    Directory.CreateDirectory(localTempPath);
                }
                catch
                {
                    localTempPath = Path.GetTempPath();
                }
            }
            var fileName = Path.ChangeExtension(Guid.NewGuid().ToString(), extension);
            return Path.Combine(localTempPath, fileName);
        }


    }
}
