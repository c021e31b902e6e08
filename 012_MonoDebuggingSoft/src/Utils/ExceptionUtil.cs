/*
 * Marks an exception event as dangerous when the thrown exception's full type name is thread
 * abort, out-of-memory or stack overflow; every other type name gives false.
 */
using Mono.Debugger.Soft;

namespace Mono.Debugging.Soft.Utils
{
  public static class ExceptionUtil
  {
    public static bool IsDangerousExceptionEvent(this ExceptionEvent exceptionEvent)
    {
      var typeName = exceptionEvent.Exception.Type.FullName;
      switch (typeName)
      {
      case "System.Threading.ThreadAbortException":
      case "System.OutOfMemoryException":
      case "System.StackOverflowException":
        return true;
      default:
        return false;
      }
    }
  }
}
