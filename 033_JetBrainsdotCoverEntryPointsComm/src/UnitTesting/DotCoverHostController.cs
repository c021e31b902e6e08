/*
 * Runs unit tests under coverage for a single launch. PrepareForRun first changes the launch's
 * test runner settings. StartProcess then patches the process start info for the run's runtime and
 * passes it to the process wrapper to be wrapped for coverage. GetClientControllerInfo picks the
 * client controller assembly that matches the target framework. Cancel and Abort are delegated to
 * the run's strategy, and CleanupAfterRun lets the wrapper release what it created for the run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using JetBrains.Application.Components;
using JetBrains.Application.Processes;
using JetBrains.dotCover.Core.Util;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.SolutionCoverage;
using JetBrains.ReSharper.UnitTestFramework.Common.Extensions;
using JetBrains.ReSharper.UnitTestFramework.Execution;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Execution.TestRunner;
using JetBrains.Util;
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.dotCover.EntryPoints.Common.UnitTesting
{
  public class DotCoverHostController : ITaskRunnerHostController
  {
    private readonly IUnitTestLaunch myLaunch;
    private readonly IUnitTestProcessWrapper myUnitTestProcessWrapper;
    private readonly IProcessStartInfoPatcher myProcessStartInfoPatcher;

    /// <summary>
    /// All three dependencies are checked for null here, so the later methods use them without
    /// further checks.
    /// </summary>
    public DotCoverHostController([NotNull] IUnitTestLaunch launch, [NotNull] IProcessStartInfoPatcher processStartInfoPatcher, [NotNull] IUnitTestProcessWrapper unitTestProcessWrapper)
    {
      myLaunch = launch.AssertNotNull(nameof(launch));
      myUnitTestProcessWrapper = unitTestProcessWrapper.AssertNotNull(nameof(unitTestProcessWrapper));
      myProcessStartInfoPatcher = processStartInfoPatcher.AssertNotNull(nameof(processStartInfoPatcher));
    }

    /// <summary>
    /// This is the same string as DotCoverHostProvider.ProviderId.
    /// </summary>
    public string HostId => "Cover";

    public void SupplementContainer(ComponentContainer container)
    {
    }

    public IEnumerable<Type> GetSupplementaryContainerAttributeTypes() => EmptyArray<Type>.Instance;

    public Task AfterLaunchStarted() => Task.CompletedTask;

    public Task BeforeLaunchFinished() => Task.CompletedTask;

    /// <summary>
    /// The changes are written to the launch's settings rather than a copy. Every run of this
    /// launch therefore sees them, and calling this again leaves them unchanged.
    /// </summary>
    public Task PrepareForRun(IUnitTestRun run)
    {
      var settings = myLaunch.Settings.TestRunner;
      settings.SynchronousEvents.Value = true;
      settings.DisableParallelization.Value = true;
      // The exit timeout is raised to at least 60 and never lowered. A value of 30 becomes 60,
      // while 90 stays 90.
      settings.HangingTestRunner.ExitTimeout.Value = Math.Max(settings.HangingTestRunner.ExitTimeout.Value, 60);
      // Shadow copying is turned on only when it is off, and then with a fixed, non-recursive
      // mask. A mode the user has already chosen is left alone.
      if (settings.ShadowCopy.Mode.Value == ShadowCopyOption.Off)
      {
        settings.ShadowCopy.Mode.Value = ShadowCopyOption.Copy;
        settings.ShadowCopy.FileMask.Value = "*.dll|*.exe|*.config|*.json|*.pdb";
        settings.ShadowCopy.IsRecursive.Value = false;
      }

      return Task.CompletedTask;
    }

    public Task CleanupAfterRun(IUnitTestRun run)
    {
      myUnitTestProcessWrapper.Cleanup(run);
      return Task.CompletedTask;
    }

    /// <summary>
    /// The start info is patched first, and then the wrapper receives the patched info together
    /// with the session's current continuous testing flag.
    /// </summary>
    public Task<IPreparedProcess> StartProcess(ProcessStartInfo startInfo, IUnitTestRun run, ILogger logger)
    {
      var patchProcessStartInfo = PatchProcessStartInfo(startInfo, run);
      var continuousTestingIsOn = myLaunch.Session.ContinuousTestingIsOn.Value;
      return Task.FromResult(myUnitTestProcessWrapper.WrapForCoverageAnalysis(run, patchProcessStartInfo, continuousTestingIsOn));
    }

    private ProcessStartInfo PatchProcessStartInfo(ProcessStartInfo startInfo, IUnitTestRun run)
    {
      var jetStartInfo = new JetProcessStartInfo(startInfo);
      // The patch is built from the run's runtime descriptor, turned into a runtime request for
      // this launch. The result is then converted back to a ProcessStartInfo.
      var patchedInfo = new JetProcessStartInfoPatch(myProcessStartInfoPatcher, run.RuntimeDescriptor.ToJetProcessRuntimeRequest(run.Launch)).Apply(jetStartInfo);

      return patchedInfo.GetPatchedInfoOrThrow().ToProcessStartInfo();
    }

    /// <summary>
    /// This host only starts processes itself, so attaching to an existing process id is rejected.
    /// </summary>
    public Task AttachToProcess(int processId, IUnitTestRun run, ILogger logger)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Runs that use another strategy get null. A test runner run whose descriptor is not a
    /// TestRunnerRuntimeDescriptor throws instead.
    /// </summary>
    public ClientControllerInfo GetClientControllerInfo(IUnitTestRun run)
    {
      if (!(run.RunStrategy is TestRunnerRunStrategy))
        return null;

      if (!(run.RuntimeDescriptor is TestRunnerRuntimeDescriptor tr))
        throw new ApplicationException("Unexpected runtime descriptor: " + run.RuntimeDescriptor.GetType().Name);

      return GetClientControllerInfoOrNull(tr.TargetFrameworkId);
    }

    /// <summary>
    /// The controller assembly is looked for next to this class's assembly. Any .NET Core target
    /// gets the plain DLL. .NET Framework 4.6.2 or later gets the NetFx DLL, while 4.6.1 and other
    /// frameworks get null.
    /// </summary>
    private static ClientControllerInfo GetClientControllerInfoOrNull(TargetFrameworkId targetFrameworkId)
    {
      var coverageTestRunnerClientPath = typeof(DotCoverHostController).Assembly.GetPath().Directory;
      FileSystemPath coverageTestRunnerClientControllerAssemblyPath;
      if (targetFrameworkId.IsNetCoreApp)
      {
        coverageTestRunnerClientControllerAssemblyPath = coverageTestRunnerClientPath / "JetBrains.dotCover.TestRunnerClientController.dll";
      }
      else if (targetFrameworkId.IsNetFramework && targetFrameworkId.Version >= new Version(4, 6, 2, 0))
      {
        coverageTestRunnerClientControllerAssemblyPath = coverageTestRunnerClientPath / "JetBrains.dotCover.TestRunnerClientController.NetFx.dll";
      }
      else
      {
        return null;
      }

      // The controller's directory and the directory of the test framework assembly are both
      // passed as search paths for loading the controller.
      var reSharperPluginPath = typeof(IUnitTestLaunch).Assembly.GetPath().Directory;
      return new ClientControllerInfo(
        coverageTestRunnerClientControllerAssemblyPath.FullPath,
        "JetBrains.dotCover.TestRunnerClientController.CoverageTestRunnerClientController",
        new[]
        {
          coverageTestRunnerClientControllerAssemblyPath.Directory.FullPath,
          reSharperPluginPath.FullPath
        });
    }

    public void Cancel(IUnitTestRun run)
    {
      run.RunStrategy.Cancel(run);
    }

    public void Abort(IUnitTestRun run)
    {
      run.RunStrategy.Abort(run);
    }

    public void Dispose()
    {
    }
  }
}
