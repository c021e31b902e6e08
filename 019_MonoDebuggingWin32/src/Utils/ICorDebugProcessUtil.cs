/*
 * Starts a dump debug session for a process: it builds a DumpSession from the process, session and
 * reader, notifies the event processor, then refreshes symbols and passes the resulting target
 * event to the session.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Microsoft.Diagnostics.Runtime;
using Mono.Debugging.Client.Events;

namespace Mono.Debugging.Win32.Utils;

public static class ICorDebugProcessUtil
{
    public static void InitDumpDebugSession([NotNull] this ICorDebugProcess process, [NotNull] CorDebuggerSession session, IDataReader reader)
    {
        var ds = new DumpSession(process, session, reader);
        ds.NotifyEventProcessor();
        TargetEventArgs targetEvent = ds.UpdateSymbolsAndCreateTargetEventNavigate();
        session.OnTargetEvent(targetEvent);
    }
}
