/*
 * Profiles unit tests through the performance host provider. A one-element stub test that is its
 * own provider is used, along with a stub run that is its own strategy. ProfileHost starts the
 * test IDE, opens the solution and registers the components marked as unit test host providers.
 * The first test runs the profile action over a session and replaces the runner with a shell that
 * exits with code 3, then checks the launch settings and the profiling session. The second test
 * shows that preparing the stub in-process run fails.
 */
using System;
using System.Diagnostics;
using System.Linq;
using JetBrains.Application.DataContext;
using JetBrains.dotTrace.Ide.Core.UnitTesting.Core.Actions;
using JetBrains.dotTrace.Ide.Core.UnitTesting.Core.UnitTestHostProvider;
using JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.UnitTestFramework;
using JetBrains.ReSharper.UnitTestFramework.Criteria;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.Rider.Model;
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.DotTrace.Ide.Core.Common.Tests;

public class TestProfilingTests
{
  /// <summary>
  /// A single test element that acts as its own provider and reports support for any host, project
  /// and framework.
  /// </summary>
  private sealed class Test : IUnitTestElement, IUnitTestProvider
  {
    public int Id => 1;
    public string ShortName => "AppTests.Adds";
    public IUnitTestProvider Provider => this;
    public IProject Project => null;
    public TargetFrameworkId TargetFrameworkId { get; } = new(true, new Version(10, 0));
    public bool IsSupported(IHostProvider hostProvider, IProject project, TargetFrameworkId targetFrameworkId) => true;
  }

  /// <summary>
  /// The run is its own run strategy and has no runtime descriptor. Cancel and Abort do nothing.
  /// </summary>
  private sealed class InProcessRun(IUnitTestLaunch launch) : IUnitTestRun, IRunStrategy
  {
    public IUnitTestLaunch Launch => launch;
    public IRuntimeDescriptor RuntimeDescriptor => null;
    public IRunStrategy RunStrategy => this;
    public void Cancel(IUnitTestRun run) { }
    public void Abort(IUnitTestRun run) { }
  }

  private static PerformanceHostProvider ProfileHost(ProfilerIde ide, out HostSolution solution)
  {
    ide.Start();
    solution = ide.OpenSolution();
    // Registers the marked host provider components on the solution and takes the host provider,
    // cast to its concrete type.
    return (PerformanceHostProvider) solution.Register(ide.Catalog.ComponentsMarkedWith(typeof(UnitTestHostProviderAttribute))).GetComponent<IHostProvider>();
  }

  [Fact]
  public void TheProfileActionRunsTheSessionsTestsOneRunAtATimeWithTheRunnerUnderTheProfiler()
  {
    using var ide = new ProfilerIde();
    var provider = ProfileHost(ide, out var solution);
    // The provider is registered on the static host both as a provider and as a descriptor.
    UnitTestHost.Instance.Register(provider);
    UnitTestHost.Instance.Register((IHostProviderDescriptor) provider);
    var tests = new IUnitTestElement[] { new Test() };
    UnitTestLauncher.Instance.SolutionElements = tests;
    UnitTestLauncher.Instance.Solution = solution;
    // Replaces the runner process with a shell that exits at once with code 3, so no real test
    // runner starts.
    UnitTestLauncher.Instance.RunnerStartInfo = _ => new ProcessStartInfo("/bin/sh", "-c \"exit 3\"");

    new ProfileAllTestsFromCurrentSessionAction().Execute(
      new DictionaryDataContext().With(UnitTestDataConstants.Session.CURRENT, new UnitTestSession("Tests", new ElementsCriterion(tests), tests)), null);

    var launch = UnitTestLauncher.Instance.LastLaunch;
    Assert.Equal("Profile", launch.HostId);
    // A profile launch runs at most one run at a time and waits 120 for a hanging runner to exit.
    Assert.Equal(1, launch.Settings.MaxParallelRunsInLaunch.Value);
    Assert.Equal(120, launch.Settings.TestRunner.HangingTestRunner.ExitTimeout.Value);
    Assert.Equal(3, launch.Processes.Single().ExitCode);
    var session = solution.GetComponent<RiderDotTraceHost>().RdHost.ActiveSession.Value;
    // The shell runner shows up as the active profiling session's only process, so the runner ran
    // under the profiler.
    Assert.Equal("sh", session.SessionProcesses.Single().Name.Value);
  }

  [Fact]
  public void ARunInsideTheIdesProcessCantBeProfiled()
  {
    using var ide = new ProfilerIde();
    var provider = ProfileHost(ide, out var solution);
    // A launch with no elements and an eternal lifetime is enough to reach PrepareForRun.
    var launch = new UnitTestLaunch(JetBrains.Lifetimes.Lifetime.Eternal, null, new IUnitTestElement[0], provider, null, solution);

    var prepared = provider.CreateHostController(launch).PrepareForRun(new InProcessRun(launch));

    // The failure arrives wrapped: the prepared result's exception holds NotSupportedException as
    // its inner exception.
    Assert.IsType<NotSupportedException>(prepared.Exception?.InnerException);
  }
}
