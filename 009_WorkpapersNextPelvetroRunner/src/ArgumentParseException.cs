using System;

namespace Workpapers.Next.PelvetroRunner
{
    /// <summary>
    /// Thrown when the command line does not parse into a verb, so Main returns exit code 1.
    /// </summary>
    class ArgumentParseException : Exception
    {
    }
}
