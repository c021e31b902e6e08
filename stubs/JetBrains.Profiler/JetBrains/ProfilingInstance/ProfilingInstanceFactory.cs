// Stands in for the profiler engine that profiles a process (a device here): it starts the configured program with one measuring
// core, hands the run to the viewers, and refuses configurations this OS can't run.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using JetBrains.Application;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Profiler.Configuration;
using JetBrains.Profiler.Profile;
using JetBrains.Profiler.Windows.Argument;
using JetBrains.Util;

namespace JetBrains.ProfilingInstance;

[ShellComponent]
public class ProfilingInstanceFactory
{
  public IMeasureProfilingInstance StartProfile(ProfileConfiguration configuration, ICustomProfilingViewer[] viewers)
  {
    if (!PlatformUtil.IsRunningUnderWindows && configuration.Argument is IISArgument or IISExpressArgument or MetroArgument)
      throw new NotSupportedException($"{configuration.Argument.GetType().Name.Replace("Argument", "")} applications can be profiled on Windows only");
    // Unlike the real engine, which also launches Mono, Unity, IIS Express and Windows Store
    // applications, this stub rejects every argument but StandaloneArgument, on any OS.
    if (configuration.Argument is not StandaloneArgument standalone || string.IsNullOrEmpty(standalone.FileName))
      throw new NotSupportedException("Only a standalone application with a program file can be started here");

    var run = new LifetimeDefinition();
    var subscription = new Subscription();
    foreach (var viewer in viewers) viewer.BeforeProfilingStarted(run.Lifetime, subscription);

    // CreateNoWindow, ProfileChildProcesses, Scope and ClrEngine are ignored here, and no
    // profiling core is loaded into the process.
    var process = Process.Start(new ProcessStartInfo(standalone.FileName, standalone.Arguments ?? "")
      { WorkingDirectory = standalone.WorkingDirectory ?? "", UseShellExecute = false });
    var core = new ProfiledProcessCore(process, $"{standalone.FileName} {standalone.Arguments}".Trim());
    subscription.Connections.Add(core);
    core.MeasureState.Value = MeasureCoreHostProfileStates.ApplicationActive;
    process!.EnableRaisingEvents = true;
    process.Exited += (_, _) =>
    {
      if (core.MeasureState.Value == MeasureCoreHostProfileStates.ApplicationActive) core.Execute(MeasureCoreCommand.GetSnapshot);
      core.MeasureState.Value = MeasureCoreHostProfileStates.Unknown;
      subscription.Connections.Remove(core);
      run.Terminate();
    };
    return new Instance(new[] { core }, new[] { process });
  }

  private sealed class Subscription : IHostProfileSubscription
  {
    public ICollectionEvents<ICoreHostProfile> Connections { get; } = new ListEvents<ICoreHostProfile>("Connections");
    public IReadOnlyCollection<CoreCloseWay> SupportedCoreCloseWays { get; } = new[] { CoreCloseWay.DROP, CoreCloseWay.DETACH };
  }

  private sealed class Instance : IMeasureProfilingInstance
  {
    private readonly IReadOnlyList<ProfiledProcessCore> myCores;

    public Instance(IReadOnlyList<ProfiledProcessCore> cores, IReadOnlyList<Process> processes)
    {
      myCores = cores;
      Processes = processes;
    }

    public IReadOnlyList<Process> Processes { get; }

    public void KillAllCores()
    {
      foreach (var core in myCores) core.Execute(MeasureCoreCommand.Kill);
    }
  }
}
