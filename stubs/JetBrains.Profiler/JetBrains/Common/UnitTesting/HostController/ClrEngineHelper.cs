// Stands in for the profiler engine's detection of the runtime a test run uses, from the run's target framework.
using System;
using JetBrains.Profiler;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Execution.TestRunner;
using JetBrains.Util;

namespace JetBrains.Common.UnitTesting.HostController;

public static class ClrEngineHelper
{
  public static ClrEngine GetClrEngine(IUnitTestRun run) => GetClrEngine(run, out _);

  // .NET Core runs on CoreCLR (its version given); .NET Framework on the CLR under Windows and on Mono elsewhere.
  public static ClrEngine GetClrEngine(IUnitTestRun run, out Version netCoreAppVersion)
  {
    netCoreAppVersion = null;
    if (run.RuntimeDescriptor is not TestRunnerRuntimeDescriptor { TargetFrameworkId: { } framework })
      return ClrEngine.None;
    if (!framework.IsNetCoreApp)
      return PlatformUtil.IsRunningUnderWindows ? ClrEngine.Clr : ClrEngine.MonoRuntime;
    netCoreAppVersion = framework.Version;
    return ClrEngine.CoreCLR;
  }
}
