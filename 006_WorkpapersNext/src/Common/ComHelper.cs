using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Serilog;

namespace Workpapers.Next.Common
{
  /// <summary>
  /// Releases the runtime callable wrappers of Excel COM objects so Excel does not keep references
  /// to them.
  /// </summary>
  internal static class ComHelper
  {
    internal static int ReleaseCom<T>(ref T comObj, string comObjectName = null, bool reportOnNulls = true,
      [CallerMemberName] string memberName = "",
      [CallerFilePath] string sourceFilePath = "",
      [CallerLineNumber] int sourceLineNumber = 0)
      where T : class
    {
      var logger = Log.ForContext("SourceLineNumber", sourceLineNumber).ForContext("SourceFilePath", sourceFilePath);

      int numberOfRelease = 0;
      if (comObj != null)
      {
        if (Marshal.IsComObject(comObj))
        {
          // do release
          numberOfRelease = Marshal.ReleaseComObject(comObj);

          if (numberOfRelease > 1)
          {
            logger.Information(
              "Released COM Object {MemberName}.{ComName} returned {ComReferenceId}. {StackTrace}.",
              memberName, comObjectName, numberOfRelease, Environment.StackTrace);
          }
        }
        else
        {
          logger.Information(
            "Cannot release COM Object {MemberName}.{ComName} as it's not a COM Object. {StackTrace}.",
            memberName, comObjectName, Environment.StackTrace);
          // A non-COM object is logged and returned early, so the caller's variable is not set to
          // null in this case.
          return numberOfRelease;
        }
      }
      else
      {
        // Callers pass false when a null is expected, such as a sheet that was never fetched.
        if (reportOnNulls)
        {
          logger.Information(
            "Cannot release COM Object {MemberName}.{ComName} as it's null. {StackTrace}.", memberName,
            comObjectName, Environment.StackTrace);
        }
      }

      // null reference here just for belt and braces, most times it is redudant as we are declaring the 
      // variables as null post release and the ReleasaeCom takes the variable by reference    
      comObj = null;

      return numberOfRelease;
    }

    /// <summary>
    /// Same release as ReleaseCom but silent on nulls and non-COM objects, and always sets the
    /// variable to null.
    /// </summary>
    internal static void ReleaseComNoLog<T>(ref T comObj, string comObjectName)
      where T : class
    {
      if (comObj != null)
      {
        if (Marshal.IsComObject(comObj))
        {
          Marshal.ReleaseComObject(comObj);
        }
      }

      // null reference here just for belt and braces, most times it is recundant as we are declaring the 
      // variables as null post release and the ReleasaeCom takes the variable by reference    
      comObj = null;
    }
  }
}
