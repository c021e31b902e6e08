/*
 * Starts sessions through RiderSessionLauncher with a configuration from the store's default Linux
 * .NET template, and follows them on the solution's DotTrace host. The first test profiles "sleep
 * 3", asks for a snapshot, waits until the file exists and the process has exited, then terminates
 * the session. The second test passes an IIS argument and expects a fault that gives its reason,
 * with no session opened.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local;
using JetBrains.Profiler.Configuration;
using JetBrains.Profiler.Configuration.Argument;
using JetBrains.Profiler.Configurations;
using JetBrains.Profiler.Windows.Argument;
using JetBrains.Rider.Model;

namespace JetBrains.DotTrace.Ide.Core.Common.Tests;

public class SessionStartTests
{
  /// <summary>
  /// Finds the default configuration id for Linux on .NET and builds a configuration from the only
  /// template with that id. Single throws if none or several match. Only the argument is replaced.
  /// </summary>
  private static ProfileConfiguration StoreConfiguration(IArgument argument)
  {
    var id = ConfigurationsStore.DefaultSelectedProfileConfigurationId[new OsAndRuntime(Os.Linux, Runtime.Net)];
    var configuration = ConfigurationsStore.CreateConfigurationFromTemplate(ConfigurationsStore.Templates.Single(t => t.Id.Id == id), id).Configuration;
    configuration.Argument = argument;
    return configuration;
  }

  [Fact]
  public void ASessionStartedWithAStoreConfigurationShowsItsProcessAndSnapshotsInTheActiveSession()
  {
    using var ide = new ProfilerIde();
    ide.Start();
    var host = ide.OpenSolution().GetComponent<RiderDotTraceHost>().RdHost;

    // The launch runs "sleep" with argument 3, a process that lives for about three seconds, so it
    // is still being profiled when the snapshot is requested.
    var started = ide.Shell.GetComponent<RiderSessionLauncher>().StartNewSession(StoreConfiguration(new StandaloneArgument { FileName = "sleep", Arguments = "3" }));

    // A successful start takes away the frontend's start flag.
    Assert.Equal(JetBrains.Rd.Tasks.RdTaskStatus.Success, started.Result.Value.Status);
    Assert.False(ide.Frontend.CanStartProfiling.Value);
    var session = host.ActiveSession.Value;
    Assert.Equal(RdControllerProcessStatus.Profiling, session.SessionProcesses.Single().Status.Value);
    session.SessionCommand.Fire(ProfilerCoreCommand.GetSnapshot);
    var snapshot = session.SessionSnapshots.Single();
    // Polls at most 100 times, every 100 ms, which is about 10 seconds, while the snapshot is
    // still Pending.
    for (var i = 0; i < 100 && snapshot.Status.Value == RdControllerSnapshotStatus.Pending; i++) Thread.Sleep(100);
    Assert.Equal(RdControllerSnapshotStatus.Succeeded, snapshot.Status.Value);
    Assert.True(File.Exists(snapshot.Path.Value));
    // The same limit applies to waiting for the session to finish after the process exits. The
    // process is then shown as Removed.
    for (var i = 0; i < 100 && !session.SessionIsFinished.Value; i++) Thread.Sleep(100);
    Assert.Equal(RdControllerProcessStatus.Removed, session.SessionProcesses.Single().Status.Value);
    // Terminating the finished session gives the frontend back its start flag.
    session.TerminateSession.Sync(JetBrains.Core.Unit.Instance);
    Assert.True(ide.Frontend.CanStartProfiling.Value);
  }

  [Fact]
  public void AConfigurationThisOsCantRunIsRefusedWithItsReasonAndProfilingStaysOpen()
  {
    using var ide = new ProfilerIde();
    ide.Start();
    var host = ide.OpenSolution().GetComponent<RiderDotTraceHost>().RdHost;

    var result = ide.Shell.GetComponent<RiderSessionLauncher>().StartNewSession(StoreConfiguration(new IISArgument())).Result.Value;

    Assert.Equal(JetBrains.Rd.Tasks.RdTaskStatus.Faulted, result.Status);
    // The fault's message states the reason, here that the argument works on Windows only.
    Assert.Contains("Windows only", result.Error.Message);
    // A refused start opens no session and leaves the start flag set.
    Assert.Null(host.ActiveSession.Value);
    Assert.True(ide.Frontend.CanStartProfiling.Value);
  }
}
