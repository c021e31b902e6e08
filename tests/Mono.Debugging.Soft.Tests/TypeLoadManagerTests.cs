/*
 * Starts the sample under mono with the soft debugger agent listening on a free loopback port,
 * then connects a SoftDebuggerSession and handles its events until the VM dies. At VM start it
 * sets a file-based filter and a type-name filter, and it records every type-load event reported
 * after that. The test checks that a filter added after a type has loaded finds that type among
 * the already-loaded types, and that the only type reported is the one the name filter asked for.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using Host.Jobs;
using JetBrains.Lifetimes;
using JetBrains.Util.Logging;
using Mono.Debugger.Soft;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;

namespace Mono.Debugging.Soft.Tests
{
  public class TypeLoadManagerTests
  {
    [Fact]
    public void FileAndTypeNameFiltersEachReportTheirTypesAndTypesLoadedBeforeAreKnown()
    {
      var program = DebugMonoJob.BuildWithRoslyn(Path.Combine(AppContext.BaseDirectory, "Debugger/MonoSample/Sample.cs"));
      var port = DebugMonoJob.FreePort();
      using var mono = Process.Start(new ProcessStartInfo("mono", $"--debug --debugger-agent=transport=dt_socket,server=y,address=127.0.0.1:{port} \"{program}\"") { RedirectStandardOutput = true });
      using var lifetime = new LifetimeDefinition();
      var session = new SoftDebuggerSession(lifetime.Lifetime, Logger.GetLogger(typeof(TypeLoadManagerTests)), new DebuggerSessionOptions());
      DebugMonoJob.ConnectWhenListening(session, new IPEndPoint(IPAddress.Loopback, port));
      var loaded = new List<string>();
      var exited = false;
      // Handles each event set and resumes after it until VMDeath arrives, because the VM stays
      // suspended after every set.
      while (!exited)
      {
        foreach (var e in session.VirtualMachine.GetNextEventSet().Events)
          switch (e)
          {
            case VMStartEvent:
              // No type of the program has code in Other.cs: the name filter alone reports Sample+Point (the runtime names it Sample/Point).
              session.TypeLoadManager.UpdateTypeLoadFilter(new LineBreakpoint(Lifetime.Eternal, new Host.Debugger.HostUserDebugPath("/src/Other.cs"), 1, 0, true, false));
              session.TypeLoadManager.UpdateTypeLoadFilter(new MethodBreakpoint(Lifetime.Eternal, "Sample+Point", ".ctor"));
              break;
            case TypeLoadEvent typeLoad:
              loaded.Add(typeLoad.Type.FullName);
              // Sample loaded before the point: a filter taking it in now knows it as already loaded.
              session.TypeLoadManager.UpdateTypeLoadFilter(new MethodBreakpoint(Lifetime.Eternal, "Sample", "Main"));
              Assert.Contains(session.TypeLoadManager.AlreadyLoadedTypes, type => type.FullName == "Sample");
              break;
            case VMDeathEvent:
              exited = true;
              break;
          }
        if (!exited) session.Resume();
      }

      // Adding the filter for Sample does not raise a type-load event for it, so Sample+Point is
      // the only type recorded.
      Assert.Equal(new[] { "Sample+Point" }, loaded);
    }
  }
}
