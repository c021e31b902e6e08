/*
 * Builds a flat frame list for a live thread by walking its chains and keeping the frames of the
 * managed ones in chain order. Enumeration failures are logged only at trace level and give an
 * empty or shorter list rather than an exception.
 */
using System.Collections.Generic;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.Interop.WinApi;
using JetBrains.UI.Interop;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace Mono.Debugging.Win32.CorDebugThreadTools;

public class CorLiveStackWalker : ICorStackWalker
{
    public IReadOnlyList<ICorDebugFrame> Walk(ICorDebugThread thread)
    {
        // Filled across all chains and returned even when it stays empty.
        var result = new List<ICorDebugFrame>();

        (int hr, IList<ICorDebugChain> chains) = thread.GetChainsSafe();

        // A failed chain enumeration returns early; the failure is traced when trace is enabled.
        if (hr.FAILED())
        {
            if (myLogger.IsTraceEnabled())
                myLogger.Trace(
                    $"Failed to enumerate chains for thread {thread.GetThreadId()}: {((HResults)hr).GetFullMessageForHr()}");

            return EmptyList<ICorDebugFrame>.Instance;
        }
        
        foreach (var chain in chains)
        {
            chain.IsManaged(out var isManaged).AssertSucceeded("chain.IsManaged(&isManaged)");
            // Unmanaged chains contribute nothing; their frames are never requested.
            if (isManaged == 0)
                continue;

            (int hrGetFrames, IList<ICorDebugFrame> frames) = chain.GetFramesSafe();

            // The same pattern applies here. The frames from a failed call are never added.
            if (hrGetFrames.FAILED())
            {
                if (myLogger.IsTraceEnabled())
                    myLogger.Trace(
                        $"Failed to enumerate frames of chain: {((HResults)hrGetFrames).GetFullMessageForHr()}");
            }
            else
            {
                // Appending per chain means one failing chain drops only its own frames while
                // later chains still contribute.
                result.AddRange(frames);
            }
        }

        // The debug and user state are fetched only for this trace message, so they cost nothing
        // when tracing is off.
        if (myLogger.IsTraceEnabled())
        {
            thread.GetDebugState(out var state).AssertSucceeded("thread.GetDebugState(&state)");
            thread.GetUserState(out var userState).AssertSucceeded("thread.GetUserState(&userState)");
            myLogger.Trace(
                $"Walking stack of thread {thread.GetThreadId()} finished, " +
                $"debug state: {state}, user state: {userState}, frames: {result.Count}");
        }

        return result;
    }

    private readonly ILogger myLogger = Logger.GetLogger<CorLiveStackWalker>();
}
