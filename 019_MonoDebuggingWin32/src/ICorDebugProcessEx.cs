using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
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
  }
}
