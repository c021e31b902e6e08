/*
 * Registers the profiling host that the unit test runner offers next to its other hosts. The host
 * decides per test element whether profiling is offered. It then creates a
 * PerformanceTaskRunnerHostController for each launch and hands it the logger, the locks, the
 * session launcher, the configuration manager, the usage tracker and the solution's process
 * start-info patcher. The lazy dependencies are resolved only when availability is checked or a
 * controller is created.
 */
namespace JetBrains.dotTrace.Ide.Core.UnitTesting.Core.UnitTestHostProvider
{
  using JetBrains.Application.Components;
  using JetBrains.Application.Processes;
  using JetBrains.Application.Threading;
  using JetBrains.DotTrace.DataStructures.resources.DotTraceCore.ThemedIcons;
  using JetBrains.DotTrace.Ide.Core.Common.Interfaces;
  using JetBrains.Lifetimes;
  using JetBrains.ProjectModel;
  using JetBrains.ProjectModel.Platforms;
  using JetBrains.ReSharper.UnitTestFramework.Elements;
  using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
  using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
  using JetBrains.UI.Icons;
  using JetBrains.Util;
  using JetBrains.dotTrace.Ide.Core.UnitTesting.Core.UnitTestRunner;
  using JetBrains.dotTrace.Ide.Core.UnitTesting.Resources;

  [UnitTestHostProvider]
  public class PerformanceHostProvider : IHostProvider
  {
    /// <summary>
    /// Identifier that the menu actions use to look this host up. It is also passed to each
    /// controller as its HostId.
    /// </summary>
    public const string PerformanceProviderId = "Profile";

    public PerformanceHostProvider(
      Lifetime lifetime, ILogger logger, ILazy<IProfileConfigurationManager> profileConfigurationManager,
      IShellLocks shellLocks, IPlatformManager platformManager, 
      ILazy<IUnitTestSessionLauncher> sessionLauncher, ILazy<IDotTraceEvaluationTrackerFacade> evaluationTrackerFacade,
      ILazy<ICanStartProfiling> canStartProfiling)
    {
      myLogger = logger;
      mySessionLauncher = sessionLauncher;
      myProfileConfigurationManager = profileConfigurationManager;
      myShellLocks = shellLocks;
      myEvaluationTrackerFacade = evaluationTrackerFacade;
      myCanStartProfiling = canStartProfiling;
    }

    public HostProviderAvailability GetAvailability()
    {
      // Profiling must be startable at all before any element-level checks run. The element
      // overload delegates here first.
      if (!myCanStartProfiling.Value.CanStart())
        return HostProviderAvailability.NotAvailable;

      return HostProviderAvailability.Available;
    }

    /// <summary>
    /// The checks run in order: the global profiler state, then the element's test provider, then
    /// the platform. A null element means there is no element to check, so the general availability
    /// is returned.
    /// </summary>
    public HostProviderAvailability GetAvailability(IUnitTestElement element)
    {
      var availability = GetAvailability();
      if (availability != HostProviderAvailability.Available)
        return availability;

      if (element == null)
        return HostProviderAvailability.Available;

      if (!element.Provider.IsSupported(this, element.Project, element.TargetFrameworkId))
        return HostProviderAvailability.NotAvailable;

      // On Windows every element that passed the provider check is offered.
      if (PlatformUtil.IsRunningUnderWindows)
        return HostProviderAvailability.Available;

      // Cannot suggest switching to another version of the CLR on Mac/Linux because there's a known CLR profiler's bug 
      // that prevents the profiling to be successfully finished. Such manual targeting further complicates and slows
      // down the profiling process even in the case when the profiling will be successful.
      var netCoreRunning = element.TargetFrameworkId.IsNetFramework || 
                           element.TargetFrameworkId.IsNetCoreApp && element.TargetFrameworkId.Version.Major > 1; 
      if (!netCoreRunning)
        return HostProviderAvailability.NotAvailable;

      return HostProviderAvailability.Available;
    }

    public bool SuppressBuild()
    {
      return false;
    }

    /// <summary>
    /// Each launch gets a new controller. The patcher is taken from the launch's solution, and the
    /// lazy services are forced here.
    /// </summary>
    public ITaskRunnerHostController CreateHostController(IUnitTestLaunch launch)
    {
      var processStartInfoPatcher = launch.Solution.GetComponent<ISolutionProcessStartInfoPatcher>();
      return new PerformanceTaskRunnerHostController(myLogger, launch, myShellLocks, ID,
        mySessionLauncher.Value, myProfileConfigurationManager.Value, myEvaluationTrackerFacade.Value, processStartInfoPatcher);
    }

    public string ID => PerformanceProviderId;

    public IHostProvider Provider => this;

    /// <summary>
    /// Negative priority relative to the other host providers.
    /// </summary>
    public int Priority => -1;
    public IconId Icon => DotTraceCoreThemedIcons.UtrProfile.Id;
    public string Format => Strings.Tests_Profile_ActionText;
    public string ShortText => Strings.Tests_Profile_ShortText;

    private readonly ILogger myLogger;
    private readonly ILazy<IUnitTestSessionLauncher> mySessionLauncher;
    private readonly ILazy<IDotTraceEvaluationTrackerFacade> myEvaluationTrackerFacade;
    private readonly ILazy<IProfileConfigurationManager> myProfileConfigurationManager;
    private readonly IShellLocks myShellLocks;
    private readonly ILazy<ICanStartProfiling> myCanStartProfiling;
  }
}
