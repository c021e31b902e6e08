using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;
using Mono.Debugging.Client;

namespace Mono.Debugging.Win32
{
  /// <summary>The session's start: the runtime's debugging interface and the debuggee process it gives.</summary>
  public abstract partial class CorDebuggerSession
  {
    /// <summary>The runtime's debugging interface the debuggee process comes from; null until the session starts or attaches.</summary>
    public ICorDebug CorDebug { get; private set; }

    /// <summary>True once a detach from the debuggee began: ending the session then leaves the debuggee running.</summary>
    public bool IsDetachCalled { get; protected set; }

    protected void SetICorDebug(ICorDebug corDebug)
    {
      corDebug.Initialize().AssertSucceeded("corDebug.Initialize");
      CorDebug = corDebug;
    }

    protected void SetICorDebugProcess(ICorDebugProcess process)
    {
      CorProcess = process;
      ProcessId = process.GetID(out var id) < 0 ? null : id;
    }

    /// <summary>Attaches the session's debugging interface to the running process.</summary>
    protected void CorDebugAttachPid(uint processId)
    {
      CorDebug.DebugActiveProcess(processId, 0, out var process).AssertSucceeded($"Attach to process {processId}");
      SetICorDebugProcess(process);
    }

    /// <summary>The debuggee's environment: the debugger's own.</summary>
    protected virtual IDictionary<string, string> GetEnvVariables(DebuggerStartInfo startInfo) =>
      Environment.GetEnvironmentVariables().Cast<DictionaryEntry>().ToDictionary(e => (string) e.Key, e => (string) e.Value);

    /// <summary>Whether the debuggee writes to the debugger's own output (when that is redirected, as under the IDE) rather than to a console of its own.</summary>
    protected virtual bool OnRun_SelectOutputRedirection(DebuggerStartInfo startInfo) => Console.IsOutputRedirected;
  }
}
