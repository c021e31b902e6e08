// Stands in for the IDE's starter of test launches: the solution's tests and how a test runner process starts.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.ReSharper.UnitTestFramework.Execution.Launch;

public sealed class UnitTestLauncher
{
  public static UnitTestLauncher Instance { get; } = new();

  public IReadOnlyList<IUnitTestElement> SolutionElements { get; set; } = new IUnitTestElement[0];

  public Func<TargetFrameworkId, ProcessStartInfo> RunnerStartInfo { get; set; } = _ => new ProcessStartInfo("dotnet", "--version");

  // The open solution, whose components the run hosts may ask for.
  public ISolution? Solution { get; set; }

  public UnitTestLaunch? LastLaunch { get; private set; }

  public UnitTestLaunch Launch(IUnitTestSession session, IReadOnlyList<IUnitTestElement> elements, IHostProvider hostProvider, Action<IUnitTestLaunch> whenCreated)
  {
    var launch = new UnitTestLaunch(Lifetime.Eternal, session, elements, hostProvider, RunnerStartInfo, Solution);
    LastLaunch = launch;
    whenCreated(launch);
    launch.Run();
    return launch;
  }
}
