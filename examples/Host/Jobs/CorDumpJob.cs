// Opens a dump in a desktop CLR session made by the debugger core's modules: ClrMD reads the dump, then the session asks the CLR debugging API (a stand-in here) for the dump's process.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Autofac;
using Host.Debugger;
using Mono.Debugging.Client;
using Mono.Debugging.Client.StartInfos;
using Mono.Debugging.Win32;

namespace Host.Jobs
{
  /// <summary>
  /// Loads a memory dump into a desktop CLR debugger session, then reports what ClrMD read from it
  /// and how session startup went. With no argument, DumpThisProcess writes a dump of the running
  /// host using the runtime's createdump tool, and that file is deleted at the end. A
  /// DebuggerStartupException from OnDebugDump is kept as the outcome text instead of ending the
  /// run. The exit code depends only on whether a runtime was found, not on whether the session
  /// started.
  /// </summary>
  public class CorDumpJob : IHostJob
  {
    public string Name => "cor-dump";

    public string Usage => " [<dump file>]: opens the dump (else one of this host, written by the runtime's createdump) in a desktop CLR session: the runtime ClrMD finds in it, then the session's startup failure where the CLR debugging API stand-in gives no process";

    public int Run(string[] args)
    {
      var dump = args.Length > 0 ? args[0] : DumpThisProcess();
      var assemblies = DebuggerContainer.FindAssemblies();
      using var container = DebuggerContainer.Build(assemblies);
      using var scope = DebuggerContainer.BeginSession(container, assemblies, DesktopClrDebuggerType.Instance, CorComponentsJob.RegisterWorkerServices);
      var session = scope.Resolve<DesktopClrDebuggerSession>();
      string outcome;
      try
      {
        session.OnDebugDump(new DebugDumpStartInfo(dump));
        outcome = "Session stopped in the dump";
      }
      catch (DebuggerStartupException e)
      {
        outcome = "Session start failed: " + e.Message;
      }
      // The runtime is read after the start attempt, so a failed start still reports what ClrMD
      // found in the dump.
      var runtime = session.SosHost.GetRuntime();
      Console.WriteLine(runtime == null ? $"ClrMD could not read {dump}" :
        $"ClrMD read {dump}: {runtime.ClrInfo.Flavor} runtime {Path.GetFileName(runtime.ClrInfo.ModuleInfo.FileName)} at 0x{runtime.ClrInfo.ModuleInfo.ImageBase:X}, {runtime.AppDomains.Length} app domain(s), {runtime.Threads.Length} managed thread(s)");
      Console.WriteLine(outcome);
      // Only a dump this job wrote itself is deleted; a file given as an argument is kept.
      if (args.Length == 0) File.Delete(dump);
      return runtime == null ? 1 : 0;
    }

    private static string DumpThisProcess()
    {
      // The file name carries the process id, for example host-1234.dmp in the temp folder.
      var dump = Path.Combine(Path.GetTempPath(), $"host-{Environment.ProcessId}.dmp");
      // createdump is taken from the running runtime's directory; -f names the output file and the
      // last argument is the process to dump.
      using var createdump = Process.Start(new ProcessStartInfo(Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "createdump"), $"-f {dump} {Environment.ProcessId}") { RedirectStandardOutput = true });
      // Waiting for the tool to exit means the dump file is fully written before the session opens
      // it.
      createdump.WaitForExit();
      return dump;
    }
  }
}
