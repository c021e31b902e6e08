// Stands in for the IDE's launch of tests through a run host: one test runner process per target framework.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Util;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Execution.TestRunner;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.Util.Logging;
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.ReSharper.UnitTestFramework.Execution.Launch;

public class UnitTestLaunch : UserDataHolder, IUnitTestLaunch
{
  public bool HasKey<T>(Key<T> key) where T : class => GetData(key) != null;

  private readonly IHostProvider myHostProvider;
  private readonly IReadOnlyList<IUnitTestElement> myElements;
  private readonly Func<TargetFrameworkId, ProcessStartInfo> myRunnerStartInfo;
  private readonly Signal<Unit> myStarted = new();

  public UnitTestLaunch(Lifetime lifetime, IUnitTestSession session, IReadOnlyList<IUnitTestElement> elements, IHostProvider hostProvider,
    Func<TargetFrameworkId, ProcessStartInfo> runnerStartInfo, ISolution solution = null)
  {
    Solution = solution;
    Lifetime = lifetime;
    Session = session;
    myElements = elements;
    myHostProvider = hostProvider;
    myRunnerStartInfo = runnerStartInfo;
  }

  public Lifetime Lifetime { get; }

  public ISolution Solution { get; }

  public IUnitTestSession Session { get; }

  public UnitTestLaunchSettings Settings { get; } = new();

  public ISource<Unit> Started => myStarted;

  public string HostId => myHostProvider.ID;

  /// <summary>
  /// The processes the runs started, with their exit codes.
  /// </summary>
  public List<(ProcessStartInfo StartInfo, int ExitCode)> Processes { get; } = new();

  /// <summary>
  /// Run blocks its caller: each target framework's test runner process is started in turn and
  /// waited for, and every controller task is waited on, so Run returns only after the last process
  /// exits; the IDE runs a launch without blocking its caller like this.
  /// </summary>
  public void Run()
  {
    using var controller = myHostProvider.CreateHostController(this);
    myStarted.Fire(Unit.Instance);
    controller.AfterLaunchStarted().Wait();
    foreach (var group in myElements.GroupBy(e => e.TargetFrameworkId.ToString()))
    {
      var run = new UnitTestRun(this, new TestRunnerRuntimeDescriptor(group.First().TargetFrameworkId), new TestRunnerRunStrategy());
      controller.PrepareForRun(run).Wait();
      var prepared = controller.StartProcess(myRunnerStartInfo(group.First().TargetFrameworkId), run, Logger.GetLogger<UnitTestLaunch>()).Result;
      using (var process = prepared.Start())
      {
        process.WaitForExit();
        Processes.Add((prepared.StartInfo, process.ExitCode));
      }
      controller.CleanupAfterRun(run).Wait();
    }
    controller.BeforeLaunchFinished().Wait();
  }

  private sealed class UnitTestRun : IUnitTestRun
  {
    public UnitTestRun(IUnitTestLaunch launch, IRuntimeDescriptor runtimeDescriptor, IRunStrategy runStrategy)
    {
      Launch = launch;
      RuntimeDescriptor = runtimeDescriptor;
      RunStrategy = runStrategy;
    }

    public IUnitTestLaunch Launch { get; }

    public IRuntimeDescriptor RuntimeDescriptor { get; }

    public IRunStrategy RunStrategy { get; }
  }
}
