using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using DPA.Core.Model;
using JetBrains.AvaloniaExternal.Backend;
using JetBrains.DPA.Ide.Core.FrontendControllerScope;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using JetBrains.Util;
using Host.Jobs;

namespace JetBrains.DPA.Protocol.Backend.Tests
{
  public class BackendProcessTests
  {
    private static readonly string ourProgram = typeof(Program).Assembly.Location;

    // Job 1: the process the controller scope's starter runs connects to the IDE's servers, and its DPA and
    // monitoring scopes come up once the IDE side turns them on.
    [Fact]
    public void TheStartedBackendConnectsAndItsScopesBecomeReady()
    {
      using var definition = new LifetimeDefinition();
      var (frontend, backend) = StartBackend(definition.Lifetime);
      Assert.Equal(RemoteApplicationState.Running, backend.AppState.Value);
      Assert.True(frontend.DpaReady.Value);
      Assert.True(frontend.MonitoringReady.Value);
    }

    // Job 2: before the IDE starts a .NET process, the backend answers with the collector's parameters and the
    // streaming file the process writes to.
    [Fact]
    public void ProcessStartingAnswersTheCollectorParameters()
    {
      using var definition = new LifetimeDefinition();
      var (frontend, _) = StartBackend(definition.Lifetime);
      var result = DpaBackendJob.ProcessStarting(definition.Lifetime, frontend, ourProgram);
      Assert.NotEqual(0UL, result.CollectorSessionArgs.Flags);
      Assert.Equal(1, result.CollectorSessionArgs.RefreshInterval);
      Assert.NotEqual(0, result.StreamingFileHandleOwnerPid);
    }

    // Job 2: attaching to a running process opens its monitoring session, which the IDE side sees with its pid.
    [Fact]
    public void AttachingToARunningProcessOpensItsMonitoringSession()
    {
      using var definition = new LifetimeDefinition();
      var (frontend, _) = StartBackend(definition.Lifetime);
      var result = DpaBackendJob.ProcessAttach(definition.Lifetime, frontend, Environment.ProcessId, Environment.ProcessPath);
      Assert.True(DpaBackendJob.WaitUntil(() => frontend.Monitoring.Value.Sessions.TryGetValue((long) result.MediatorSessionId, out var session) &&
                                                session.Pid.Value == Environment.ProcessId, TimeSpan.FromSeconds(10)));
    }

    // Job 3: the events the started process writes to its streaming file reach the IDE side as issues with their stacks.
    [Fact]
    public void EventsOfTheStartedProcessReachTheIdeSideAsIssues()
    {
      using var definition = new LifetimeDefinition();
      var (frontend, backend) = StartBackend(definition.Lifetime);
      var scope = DpaBackendJob.OpenProcessingScope(definition.Lifetime, backend);
      var issues = DpaBackendJob.LoadIssues(definition.Lifetime, backend.ProtocolSolution, scope);
      DpaBackendJob.FeedStreamingFile(definition.Lifetime, DpaBackendJob.ProcessStarting(definition.Lifetime, frontend, ourProgram));
      Assert.True(DpaBackendJob.WaitUntil(() => issues.Count == 3, TimeSpan.FromSeconds(30)));
      var loh = issues.Values.Single(issue => issue.Type == IssueType.AllocationLoh);
      Assert.Equal(new[] { "ReadReport", "HandleRequest" }, loh.StackTrace.StackFrames.Select(frame => frame.Method.NameParts.Name));
    }

    // Job 3: the backend ends as the IDE ends it (the protocol goes, the process exits on its own) and writes its storage;
    // started again over the same database folder, it has the first run's issues, with their ids, before any new event.
    [Fact]
    public void IssuesOfTheFirstRunAreFoundAgainAfterTheBackendRestarts()
    {
      var database = FileSystemPath.Parse(Directory.CreateTempSubdirectory("dpa-backend").FullName);
      string[] Run(bool feed)
      {
        using var definition = new LifetimeDefinition();
        var (frontend, backend) = StartBackend(definition.Lifetime, database);
        var issues = DpaBackendJob.LoadIssues(definition.Lifetime, backend.ProtocolSolution, DpaBackendJob.OpenProcessingScope(definition.Lifetime, backend));
        if (feed) DpaBackendJob.FeedStreamingFile(definition.Lifetime, DpaBackendJob.ProcessStarting(definition.Lifetime, frontend, ourProgram));
        Assert.True(DpaBackendJob.WaitUntil(() => issues.Count == 3, TimeSpan.FromSeconds(30)));
        // The issues reach the IDE while the session still runs; the backend archives them when the session ends, which
        // the IDE side doesn't see, so the IDE stays a moment before it goes, as a user does.
        if (feed) Thread.Sleep(TimeSpan.FromSeconds(2));
        return issues.Keys.Select(id => id.ToString()).OrderBy(id => id).ToArray();
      }
      Assert.Equal(Run(true), Run(false));
    }

    // Job 4: the backend renders its monitoring window for the IDE; the window's timeline changes as the started
    // process's CPU and memory values and its runtime's garbage collections arrive.
    [Fact]
    public void TheMonitoringWindowsTimelineChangesAsValuesArrive()
    {
      using var display = MemoryUiJob.StartDisplay();
      using var definition = new LifetimeDefinition();
      var frames = DpaBackendJob.WatchMonitoring(definition.Lifetime, Directory.CreateTempSubdirectory("dpa-monitoring").FullName, TimeSpan.FromSeconds(2));
      Assert.NotNull(frames);
      var chart = frames.Value.First.Length / 2;
      Assert.False(frames.Value.First.AsSpan(chart).SequenceEqual(frames.Value.Second.AsSpan(chart)));
      Assert.True(DpaBackendJob.GcMarkPixels(frames.Value.Second) > DpaBackendJob.GcMarkPixels(frames.Value.First));
    }

    private static (DpaRiderModel Frontend, DpaExternalProcess Backend) StartBackend(Lifetime lifetime, FileSystemPath database = null)
    {
      var started = DpaBackendJob.Start(lifetime, database ?? FileSystemPath.Parse(Directory.CreateTempSubdirectory("dpa-backend").FullName));
      DpaBackendJob.WaitUntil(() => started.Frontend.DpaReady.Value && started.Frontend.MonitoringReady.Value, TimeSpan.FromSeconds(60));
      return started;
    }

    [Fact]
    public void WithoutBackendArgumentsTheProcessExitsWithSuccess()
    {
      var (exitCode, _) = RunProgram();
      Assert.Equal(0, exitCode);
    }

    [Fact]
    public void ABadPortFailsTheProcessWithItsMessage()
    {
      var (exitCode, error) = RunProgram("--backend-port=70000", "--frontend-port=70001");
      Assert.Equal(1, exitCode);
      Assert.Contains("(Parameter 'port')", error);
    }

    private static (int ExitCode, string Error) RunProgram(params string[] arguments)
    {
      var startInfo = new ProcessStartInfo("dotnet") { RedirectStandardError = true, UseShellExecute = false };
      startInfo.ArgumentList.Add(ourProgram);
      foreach (var argument in arguments) startInfo.ArgumentList.Add(argument);
      using var process = Process.Start(startInfo)!;
      var error = process.StandardError.ReadToEndAsync();
      Assert.True(process.WaitForExit(60_000));
      return (process.ExitCode, error.Result);
    }
  }
}
