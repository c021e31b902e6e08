// Stand-in for the platform's helper that captures the current stack as text.
using System.Diagnostics;

namespace JetBrains.Util
{
  public static class StackTraceUtil
  {
    /// <summary>The calling stack, less the given number of frames above the caller.</summary>
    public static string CaptureStackTrace(int skipFrames) => new StackTrace(skipFrames + 1, true).ToString();
  }
}
