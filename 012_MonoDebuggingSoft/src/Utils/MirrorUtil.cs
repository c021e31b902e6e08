using System;
using Mono.Debugger.Soft;

namespace Mono.Debugging.Soft.Utils
{
  public static class MirrorUtil
  {
    /// <summary>
    /// Runs the fallback when the runtime protocol is older than the given version, for example
    /// fallback on 2.14 when 2.15 is asked.
    /// </summary>
    public static TResult WithFallbackByVersion<TMirror, TResult>(this TMirror mirror, (int major, int minor) version, Func<TMirror, TResult> executeIfSupported, Func<TMirror, TResult> fallback)
      where TMirror : IMirror =>
      !mirror.VirtualMachine.Version.AtLeast(version.major, version.minor) ? fallback(mirror) : executeIfSupported(mirror);
  }
}
