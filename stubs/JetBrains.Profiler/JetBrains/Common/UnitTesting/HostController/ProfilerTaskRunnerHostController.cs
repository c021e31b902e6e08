// Stands in for the profiler engine's run host of the IDE's test runner: it lets the host change the launch's settings, prepares
// each run, and has the test runner process started by the profiler with the configuration the host builds.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Application.Components;
using JetBrains.Application.Processes;
using JetBrains.Application.Threading;
using JetBrains.Profiler;
using JetBrains.Profiler.Configuration;
using JetBrains.Profiler.Windows.Options;
using JetBrains.ProfilingInstance;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Settings;
using JetBrains.Util;

namespace JetBrains.Common.UnitTesting.HostController;

public abstract class ProfilerTaskRunnerHostController : ITaskRunnerHostController
{
  protected ProfilerTaskRunnerHostController(ILogger logger, IUnitTestLaunch launch, IProcessStartInfoPatcher processStartInfoPatcher,
    IShellLocks shellLocks)
  {
    Logger = logger;
    Launch = launch;
  }

  protected ILogger Logger { get; }

  protected IUnitTestLaunch Launch { get; }

  public abstract string HostId { get; }

  protected abstract ProfilerMode ProfilerMode { get; }

  protected virtual void CustomizeSettingsFor(IUnitTestLaunch launch, IUnitTestingSettings settings)
  {
  }

  protected virtual Task AfterLaunchStartedCore() => Task.CompletedTask;

  protected virtual Task PrepareForRunCore(IUnitTestRun run) => Task.CompletedTask;

  protected abstract Task<ProfileConfiguration> GetProcessProfileConfiguration(IUnitTestRun run, string executable, string arguments,
    string workingDirectory, ControlKindSettings controlKindSettings, IDictionary<string, string> additionalEnvironment, ChainCoreInfo chainProfiler);

  protected abstract ProfileConfiguration GetUwpTestsProfileConfiguration(IUnitTestRun run, string packageFullName, ControlKindSettings controlKindSettings);

  protected abstract IMeasureProfilingInstance StartProfilingInstance(ProfileConfiguration profileConfiguration, IResultsHandlersModifier resultsModifier);

  public Task AfterLaunchStarted()
  {
    CustomizeSettingsFor(Launch, Launch.Settings);
    return AfterLaunchStartedCore();
  }

  public Task PrepareForRun(IUnitTestRun run) => PrepareForRunCore(run);

  // The test runner starts under the profiler once the IDE starts the prepared process.
  public async Task<IPreparedProcess> StartProcess(ProcessStartInfo startInfo, IUnitTestRun run, ILogger logger)
  {
    var environment = startInfo.Environment.Where(e => e.Value != null).ToDictionary(e => e.Key, e => e.Value);
    var configuration = await GetProcessProfileConfiguration(run, startInfo.FileName, startInfo.Arguments, startInfo.WorkingDirectory, null,
      environment, null);
    return new ProfiledProcess(startInfo, () => StartProfilingInstance(configuration, null).Processes.Single());
  }

  public void SupplementContainer(ComponentContainer container)
  {
  }

  public IEnumerable<Type> GetSupplementaryContainerAttributeTypes() => Array.Empty<Type>();

  public Task BeforeLaunchFinished() => Task.CompletedTask;

  public Task CleanupAfterRun(IUnitTestRun run) => Task.CompletedTask;

  public Task AttachToProcess(int processId, IUnitTestRun run, ILogger logger) => throw new NotSupportedException();

  public ClientControllerInfo GetClientControllerInfo(IUnitTestRun run) => null;

  public void Cancel(IUnitTestRun run) => run.RunStrategy.Cancel(run);

  public void Abort(IUnitTestRun run) => run.RunStrategy.Abort(run);

  public void Dispose()
  {
  }

  private sealed class ProfiledProcess : IPreparedProcess
  {
    private readonly Func<Process> myStart;

    public ProfiledProcess(ProcessStartInfo startInfo, Func<Process> start)
    {
      StartInfo = startInfo;
      myStart = start;
    }

    public ProcessStartInfo StartInfo { get; }

    public Process Start() => myStart();
  }
}
