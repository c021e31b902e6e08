/*
 * Decides, for a breakpoint event arriving on a thread, whether the session should resume instead
 * of stopping. It looks up the break event info for the incoming request through the breakpoints
 * manager and checks that the matched event is a breakpoint. It then hands the decision to that
 * breakpoint, along with the session's thread objects and logger.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Util;
using Mono.Debugger.Soft;
using Mono.Debugging.Client;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Soft.Utils
{
  public static class SoftBreakEventsUtil
  {
    public static bool HandleBreakpoint([NotNull] this SoftDebuggerSession session, [NotNull] ThreadMirror thread, [NotNull] EventRequest er)
    {
      BreakEventInfo<ModuleMirror> breakEventInfo = null;
      BreakEvent actualBreakEvent = null;
      var log = session.Logger;
      // A lookup exception is logged and not rethrown; breakEventInfo then stays null and the
      // check below returns false.
      try
      {
        breakEventInfo = session.BreakpointsManager.GetBreakEventInfo(er);
        actualBreakEvent = breakEventInfo?.BreakEvent;
        // A missing info or a missing break event returns false here without logging.
        if (actualBreakEvent is null)
          return false;
      }
      catch (Exception e)
      {
        log.Error(e, "Failed to find closest catchpoint");
      }

      if (breakEventInfo is null)
      {
        log.Error("Break event info for incoming event is not found");
        return false;
      }

      if (breakEventInfo.BreakEvent is not Breakpoint breakpoint)
      {
        log.Error($"Trying to handle breakpoint but actual break event is {actualBreakEvent}");
        return false;
      }

      return
        breakpoint.ShouldContinueOnBreakpoint(session.ThreadsManager.GetThread(thread), breakEventInfo, session, session.ThreadsManager.GetThreadToFollow(), log);
    }
  }
}
