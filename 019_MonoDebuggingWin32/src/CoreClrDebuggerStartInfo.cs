/*
 * Start info for CoreCLR debugging that records whether the program runs as is and which CoreCLR
 * debug files go with it.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.Pinvoke;
using JetBrains.DebuggerWorker.Execution;
using JetBrains.Util;
using Mono.Debugging.Client;

namespace Mono.Debugging.Win32
{
  public class CoreClrDebuggerStartInfo : DebuggerStartInfo, IRuntimeExecution
  {
    public bool IsExecuteAsIs { get; set; }
    public CoreClrDebugFiles CoreClrDebugFiles { get; set; }
  }
}
