// Stands in for the platform's child-process runner: runs a program, logs its output at the given level and returns its exit code.
using System;
using System.Diagnostics;
using JetBrains.Diagnostics;

namespace JetBrains.Util;

public static class InvokeChildProcess
{
  /// <summary>Returns -1 when the program does not end within the timeout (it is then killed).</summary>
  public static int InvokeChildProcessIntoLogger(FileSystemPath exe, CommandLineBuilderJet arguments, LoggingLevel level, TimeSpan timeout)
  {
    var startInfo = new ProcessStartInfo(exe.FullPath) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
    startInfo.Arguments = arguments.ToString();
    using var process = Process.Start(startInfo)!;
    var log = Log.GetLog(typeof(InvokeChildProcess));
    process.OutputDataReceived += (_, e) => { if (e.Data != null) log.Log(level, e.Data); };
    process.ErrorDataReceived += (_, e) => { if (e.Data != null) log.Log(level, e.Data); };
    process.BeginOutputReadLine();
    process.BeginErrorReadLine();
    if (process.WaitForExit((int) timeout.TotalMilliseconds)) return process.ExitCode;
#if NETFRAMEWORK
    process.Kill();
#else
    process.Kill(true);
#endif
    return -1;
  }
}
