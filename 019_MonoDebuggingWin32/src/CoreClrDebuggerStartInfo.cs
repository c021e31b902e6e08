using Debugger.Common.MonoDebuggerInternals;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.Pinvoke;
using JetBrains.DebuggerWorker.Execution;
using JetBrains.DebuggerWorker.Exe;
using JetBrains.Runtime;
using JetBrains.Util;
using Mono.Debugging.Client;
using Mono.Debugging.TypeSystem.DebugeeExport;

namespace Mono.Debugging.Win32
{
  /// <summary>
  /// Adds CoreClr-specific launch settings to the common debugger start info.
  /// </summary>
  public class CoreClrDebuggerStartInfo : DebuggerStartInfo, IRuntimeExecution
  {
    public bool IsExecuteAsIs { get; set; }
    public CoreClrDebugFiles CoreClrDebugFiles { get; set; }
  }
}
