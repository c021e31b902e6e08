using System;
using System.Collections.Generic;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using JetBrains.Util;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// The session as the debugger's own components see it: its output, logging and symbol services.
  /// </summary>
  public interface IDebuggerSessionInternal : IDebuggerSession
  {
    ILogger Logger { get; }

    /// <summary>Live process or dump: only a live session writes to the program.</summary>
    DebuggerOptions.DebugKind DebugKind { get; }

    IManagedSymbolReaderFactory SymbolReaderFactory { get; }

    IPathResolutionManager PathResolutionManager { get; }

    /// <summary>Handlers offered a trace breakpoint's message before it goes to the debug output.</summary>
    IEnumerable<IBreakpointTraceHandler> BreakpointTraceHandler { get; }

    /// <summary>Writes a line to the debugger output the IDE shows.</summary>
    void OnDebuggerOutput(bool isStdErr, string text);

    /// <summary>Writes debuggee debug output, such as a breakpoint's trace message.</summary>
    void OnTargetDebug(int level, string category, string message);

    /// <summary>Shows the user a message, such as symbols that could not be had.</summary>
    void RaiseTargetNotificationSent(string message, Events.NotificationType type);

    /// <summary>Reports an exception of the debugger itself; true when it was handled.</summary>
    bool HandleException(Exception exception);

    /// <summary>The session's expression evaluators, tried in turn for an expression.</summary>
    Mono.Debugging.Evaluation.IExpressionEvaluators Evaluators { get; }

    /// <summary>Asks the user interface what to do when a breakpoint's condition fails.</summary>
    IInteractiveBehaviourHandler InteractiveBehaviourHandler { get; }

    /// <summary>Runs the custom actions of a hit breakpoint; true when the debuggee should go on.</summary>
    bool HandleCustomActionHandlers<TModule>(BreakEvent breakpoint, BreakEventInfo<TModule> breakEventInfo, CallStacks.IStackFrame frame);
  }
}
