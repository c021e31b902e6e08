using System.Collections.Generic;
using JetBrains.Debugger.CorApi.ComInterop;

namespace Mono.Debugging.Win32.CorDebugThreadTools
{
  /// <summary>Lists a thread's frames, innermost first, the way the session's kind (live process or dump) allows.</summary>
  public interface ICorStackWalker
  {
    IReadOnlyList<ICorDebugFrame> Walk(ICorDebugThread thread);
  }
}
