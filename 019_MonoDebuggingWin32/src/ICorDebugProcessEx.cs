using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.UI.Interop;

namespace Mono.Debugging.Win32
{
  /// <summary>Process helpers over the CLR debugging API in their plain return form.</summary>
  public static class ICorDebugProcessEx
  {
    /// <summary>Whether the runtime still holds callbacks for the thread (for any thread when null); throws when the API fails.</summary>
    public static bool HasQueuedCallbacks([NotNull] this ICorDebugProcess process, [CanBeNull] ICorDebugThread thread)
    {
      process.HasQueuedCallbacks(thread, out var queued).AssertSucceeded("process.HasQueuedCallbacks");
      return queued.ToBool();
    }

    /// <summary>The object at the heap address; throws when the API fails.</summary>
    public static ICorDebugObjectValue GetObject([NotNull] ICorDebugProcess5 process, ulong address)
    {
      process.GetObject(address, out var value).AssertSucceeded("process.GetObject");
      return value;
    }

    /// <summary>Whether the process runs now; throws when the API fails.</summary>
    public static bool IsRunning([NotNull] this ICorDebugProcess process)
    {
      process.IsRunning(out var running).AssertSucceeded("process.IsRunning");
      return running.ToBool();
    }

    /// <summary>The process's threads from the runtime's enumeration; throws when the API fails.</summary>
    public static System.Collections.Generic.List<ICorDebugThread> GetThreads([NotNull] this ICorDebugProcess process)
    {
      process.EnumerateThreads(out var threadEnum).AssertSucceeded("process.EnumerateThreads");
      return threadEnum.ToList((ICorDebugThreadEnum e, uint n, ICorDebugThread[] a, out uint f) => e.Next(n, a, out f));
    }
  }
}
