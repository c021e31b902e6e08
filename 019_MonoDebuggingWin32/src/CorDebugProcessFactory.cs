using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Lifetimes;
using JetBrains.UI.Interop;
using JetBrains.Util;

namespace Mono.Debugging.Win32
{
  /// <summary>Starts a program under the runtime's debugging interface.</summary>
  public static class CorDebugProcessFactory
  {
    private const uint CreateNewConsole = 0x10;
    private const uint CreateUnicodeEnvironment = 0x400;

    /// <summary>
    /// The debuggee process of the program, run in the folder with the environment; it writes to the debugger's output
    /// when <paramref name="redirectOutput"/>, else to a console of its own. It is terminated when the lifetime ends.
    /// A failure of the runtime throws its COMException.
    /// </summary>
    public static ICorDebugProcess CorDebugCreateProcess(Lifetime lifetime, ILogger logger, ICorDebug corDebug, FileSystemPath exePath,
      CommandLineBuilderJet arguments, FileSystemPath workingDirectory, bool redirectOutput, IDictionary<string, string> environment)
    {
      var commandLine = $"\"{exePath.FullPath}\" {arguments}";
      logger.Info($"Starting {commandLine} in {workingDirectory.FullPath}");
      var environmentBlock = Marshal.StringToHGlobalUni(string.Concat(environment.Select(variable => $"{variable.Key}={variable.Value}\0")) + "\0");
      try
      {
        corDebug.CreateProcess(exePath.FullPath, commandLine, redirectOutput ? 1 : 0, (redirectOutput ? 0 : CreateNewConsole) | CreateUnicodeEnvironment,
          environmentBlock, workingDirectory.FullPath, out var process).AssertSucceeded($"Could not start {exePath.QuoteIfNeeded()}");
        lifetime.OnTermination(() => process.Terminate(0));
        return process;
      }
      finally
      {
        Marshal.FreeHGlobal(environmentBlock);
      }
    }
  }
}
