/*
 * Drives one profiling launch of unit tests. It limits the launch to one parallel run and raises
 * the exit timeout for hanging runners. The first time a launch starts, it shows the profile
 * configuration selector. On the first run it prepares the edited configuration, stores it in the
 * launch data and opens a profiling session for the launch lifetime. Each process, including UWP
 * packages, is then described as an IdeProfilingConfiguration that is merged with that edited
 * configuration. The process is started through the session. The one-time steps are guarded by two
 * flags, so state is shared across all runs of a controller.
 */
namespace JetBrains.dotTrace.Ide.Core.UnitTesting.Core.UnitTestRunner
{
  using System;
  using System.Collections.Generic;
  using System.Threading.Tasks;
  using JetBrains.Annotations;
  using JetBrains.Application.Processes;
  using JetBrains.Application.Threading;
  using JetBrains.Application.Threading.Tasks;
  using JetBrains.Common.UnitTesting.HostController;
  using JetBrains.Diagnostics;
  using JetBrains.DotTrace.Ide.Core.Common.Interfaces;
  using JetBrains.Lifetimes;
  using JetBrains.Profiler;
  using JetBrains.Profiler.Configuration;
  using JetBrains.Profiler.Configuration.Argument;
  using JetBrains.Profiler.Windows.Argument;
  using JetBrains.Profiler.Windows.Options;
  using JetBrains.ProfilingInstance;
  using JetBrains.ReSharper.UnitTestFramework.Execution;
  using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
  using JetBrains.ReSharper.UnitTestFramework.Settings;
  using JetBrains.Util;
  using JetBrains.dotTrace.Ide.Core.UnitTesting.Resources;

  public class PerformanceTaskRunnerHostController : ProfilerTaskRunnerHostController
  {
    /// <summary>
    /// Both flags start true, so the selector and the configuration preparation happen once per
    /// controller. Each construction reports usage to the evaluation tracker.
    /// </summary>
    public PerformanceTaskRunnerHostController(ILogger logger, IUnitTestLaunch launch,
                                               IShellLocks shellLocks, string hostId,
                                               IUnitTestSessionLauncher launcher,
                                               IProfileConfigurationManager configurationManager,
                                               IDotTraceEvaluationTrackerFacade evaluationTrackerFacade,
                                               IProcessStartInfoPatcher processStartInfoPatcher)
      : base(logger, launch, processStartInfoPatcher, shellLocks)
    {
      myShellLocks = shellLocks;
      myLauncher = launcher;
      HostId = hostId;
      myConfigurationManager = configurationManager;

      evaluationTrackerFacade.FireEntityUsed();

      myIsFirstPrepareForRun = true;
      myIsFirstAfterLaunchStarted = true;
    }

    public override string HostId { get; }

    /// <summary>
    /// One run at a time keeps all processes of the launch on the single session created in
    /// PrepareForRunCore. The exit timeout is raised to at least 120: a value of 30 becomes 120,
    /// and 300 stays 300.
    /// </summary>
    protected override void CustomizeSettingsFor(IUnitTestLaunch launch,
                                                IUnitTestingSettings settings)
    {
      base.CustomizeSettingsFor(launch, settings);

      settings.MaxParallelRunsInLaunch.Value = 1;
      settings.TestRunner.HangingTestRunner.ExitTimeout.Value =
        Math.Max(settings.TestRunner.HangingTestRunner.ExitTimeout.Value, 120);
    }

    /// <summary>
    /// The continuation runs on the guarded main thread scheduler. The async lambda produces a Task
    /// of Task, and Unwrap makes the returned task finish only after the selector has closed. A
    /// fault from the base step is rethrown, so the whole task faults.
    /// </summary>
    protected override System.Threading.Tasks.Task AfterLaunchStartedCore()
    {
      return base.AfterLaunchStartedCore().ContinueWith(async task =>
      {
        Logger.Trace("Showing profiling configuration selector");
        if (task.Exception != null)
          throw task.Exception;

        if (myIsFirstAfterLaunchStarted)
        {
          await myConfigurationManager.ShowProfileConfigurationSelector(ConfigurationSource.Tests);
          // The flag is cleared only after the await succeeds. If the selector throws, the next
          // launch start shows it again.
          myIsFirstAfterLaunchStarted = false;
        }
      }, myShellLocks.Tasks.GuardedMainThreadScheduler).Unwrap();
    }

    /// <summary>
    /// Unsupported strategies and runtimes are rejected with a faulted task before the base
    /// preparation runs.
    /// </summary>
    protected override System.Threading.Tasks.Task PrepareForRunCore(IUnitTestRun run)
    {
      if (!(run.RunStrategy is IOutOfProcessUnitTestRunStrategy))
        return System.Threading.Tasks.Task.FromException(new NotSupportedException("Unable to profile the test: Currently, this type of tests is not supported"));

      Version netCoreAppVersion;
      var clrEngine = ClrEngineHelper.GetClrEngine(run, out netCoreAppVersion);

      string notSupportedMessage;
      if (!ClrEngineIsSupported(clrEngine, netCoreAppVersion, out notSupportedMessage))
        return System.Threading.Tasks.Task.FromException(new NotSupportedException(notSupportedMessage));

      // This continuation uses the unguarded main thread scheduler, unlike AfterLaunchStartedCore.
      // Only the first run prepares the configuration and starts the session. Later runs reuse
      // both.
      return base.PrepareForRunCore(run).ContinueWith(task =>
      {
        Logger.Trace("Preparing configuration");
        if (task.Exception != null)
          throw task.Exception;

        if (myIsFirstPrepareForRun)
        {
          var configurationSource = myConfigurationManager.PrepareProfileConfiguration(
            ConfigurationSource.Tests, ShowArgumentsMode.DontShowDontValidate, Strings.Tests_Configurator_WindowTitle);

          // The configuration is kept on the launch, where GetProcessProfileConfiguration and
          // GetUwpTestsProfileConfiguration read it back.
          Launch.PutData(ourEditedProfileConfiguration, configurationSource);

          myActiveSession = myLauncher.StartNewSession(Launch.Lifetime);
          myIsFirstPrepareForRun = false;
        }

        // Without a stored configuration the run is cancelled rather than profiled.
        if (!Launch.HasKey(ourEditedProfileConfiguration))
          throw new System.OperationCanceledException();
      }, myShellLocks.Tasks.UnguardedMainThreadScheduler);
    }

    /// <summary>
    /// Outside Windows, OpenCoreCLR and CoreCLR pass, and Mono passes only for a .NET Core app
    /// version of 2 or higher. For Mono the version must be non-null. Any other engine gets the
    /// runtime-not-supported message. For example, Mono with version 1.1 on Linux fails.
    /// </summary>
    private static bool ClrEngineIsSupported(ClrEngine clrEngine, [CanBeNull] Version netCoreAppVersion,
                                             out string notSupportedMessage)
    {
      notSupportedMessage = null;

      if (PlatformUtil.IsRunningUnderWindows || clrEngine == ClrEngine.OpenCoreCLR)
        return true;

      if (clrEngine == ClrEngine.CoreCLR)
        return true;

      if (clrEngine == ClrEngine.MonoRuntime && netCoreAppVersion.NotNull().Major >= 2)
        return true;

      notSupportedMessage = Strings.Tests_RuntimeNotSupported;
      return false;
    }

    /// <summary>
    /// Test processes are always profiled in sampling mode.
    /// </summary>
    protected override ProfilerMode ProfilerMode => ProfilerMode.Sampling;

    /// <summary>
    /// The work is scheduled under the main guard with an eternal lifetime, so ending the launch
    /// does not cancel it. The test executable is wrapped as a standalone argument with no window
    /// and then combined with the edited configuration.
    /// </summary>
    protected override System.Threading.Tasks.Task<ProfileConfiguration> GetProcessProfileConfiguration(
      IUnitTestRun run, string executable, string arguments, string workingDirectory,
      ControlKindSettings controlKindSettings, IDictionary<string, string> additionalEnvironment,
      ChainCoreInfo chainProfiler)
    {
      return myShellLocks.Tasks.StartNew(Lifetime.Eternal, Scheduling.MainGuard,
        () =>
        {
          var unitTestProfilingConfiguration = BuildUnitTestProfilingConfiguration(new StandaloneArgument()
          {
            ClrEngine = ClrEngineHelper.GetClrEngine(run),
            FileName = executable,
            Arguments = arguments,
            CreateNoWindow = true,
            WorkingDirectory = workingDirectory
          }, controlKindSettings, additionalEnvironment, chainProfiler);

          return myConfigurationManager.BuildProfileConfiguration(
            ConfigurationSource.Tests, Launch.GetData(ourEditedProfileConfiguration), unitTestProfilingConfiguration);
        });
    }

    /// <summary>
    /// The UWP path is synchronous. It targets the package by its full name, with no extra
    /// environment and no chain profiler.
    /// </summary>
    protected override ProfileConfiguration GetUwpTestsProfileConfiguration(IUnitTestRun run, string packageFullName,
                                                                            ControlKindSettings controlKindSettings)
    {
      var unitTestProfilingConfiguration =
        BuildUnitTestProfilingConfiguration(new MetroArgument() { PackageFullName = packageFullName },
          controlKindSettings, EmptyDictionary<string, string>.Instance, null);

      return myConfigurationManager.BuildProfileConfiguration(
        ConfigurationSource.Tests, Launch.GetData(ourEditedProfileConfiguration), unitTestProfilingConfiguration);
    }

    /// <summary>
    /// A null controlKindSettings passes null for both the control kind and the remote endpoint.
    /// </summary>
    private static IdeProfilingConfiguration BuildUnitTestProfilingConfiguration(
      IArgument argument, ControlKindSettings controlKindSettings, IDictionary<string, string> additionalEnvironment,
      ChainCoreInfo chainProfiler)
    {
      return IdeProfilingConfiguration.CreateUnitTestConfiguration(argument, controlKindSettings?.ControlKind,
        controlKindSettings?.RemoteEndPoint, additionalEnvironment, chainProfiler);
    }

    /// <summary>
    /// The call blocks on Result until the main dispatcher has asked the session to start
    /// profiling. myActiveSession is set by the first PrepareForRunCore, and the session may return
    /// null.
    /// </summary>
    protected override IMeasureProfilingInstance StartProfilingInstance(
      ProfileConfiguration profileConfiguration, IResultsHandlersModifier resultsModifier)
    {
      return myShellLocks.Tasks.StartNew(Launch.Lifetime, Scheduling.MainDispatcher, () =>
      {
        return myActiveSession.StartProfiling(profileConfiguration);
      }).Result;
    }

    /// <summary>
    /// The key is static, but the value lives on each launch, so controllers do not share
    /// configurations.
    /// </summary>
    private static readonly Key<ProfileConfiguration> ourEditedProfileConfiguration =
      new Key<ProfileConfiguration>("ProfileConfiguration");
    private readonly IShellLocks myShellLocks;
    private readonly IUnitTestSessionLauncher myLauncher;
    private readonly IProfileConfigurationManager myConfigurationManager;
    /// <summary>
    /// Created on the first PrepareForRunCore and used for every later StartProfilingInstance.
    /// </summary>
    private UnitTestProfileSession myActiveSession;
    private bool myIsFirstPrepareForRun;
    private bool myIsFirstAfterLaunchStarted;
  }
}
