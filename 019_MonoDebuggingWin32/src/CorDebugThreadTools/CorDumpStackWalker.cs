/*
 * Collects the frames of a thread through the ICorDebugThread3 stack walk API, which the factory
 * selects for dump debugging; a thread without that interface yields an empty list and an error
 * log.
 */
using System;
using System.Collections.Generic;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.UI.Interop;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace Mono.Debugging.Win32.CorDebugThreadTools
{
    public class CorDumpStackWalker : ICorStackWalker
    {
        public IReadOnlyList<ICorDebugFrame> Walk(ICorDebugThread thread)
        {
            var thread3 = thread.QI<ICorDebugThread3>();
            if (thread3 != null)
                return Walk(thread3);

            myLogger.Error("Failed to cast ICorDebugThread to ICorDebugThread3");
            return EmptyArray<ICorDebugFrame>.Instance;
        }

        public IReadOnlyList<ICorDebugFrame> Walk(ICorDebugThread3 thread3)
        {
            var frames = new List<ICorDebugFrame>();

            // This call sits outside the try block, so a failure here is not caught by the handler
            // below.
            thread3.CreateStackWalk(out var walk).AssertSucceeded("thread3.CreateStackWalk(out var walk)");

            try
            {
                do
                {
                    // ICorDebugStackWalk::GetFrame can return null
                    walk.GetFrame(out var frame).AssertSucceeded("walk.GetFrame(out var frame)");
                    if (frame != null)
                        frames.Add(frame);
                } while (walk.Next() == 0);
            }
            catch (Exception e)
            {
                // Frames gathered before the exception are still returned.
                myLogger.Error($"Failed to enumerate frames: {e.Message}");
            }

            return frames;
        }

        private readonly ILogger myLogger = Logger.GetLogger<CorDumpStackWalker>();
    }
}
