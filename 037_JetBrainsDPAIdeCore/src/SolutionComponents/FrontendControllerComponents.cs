/*
 * Bundles the shell and solution services that frontend controllers need, such as locks, settings,
 * threading, the protocol model and dispatcher, statistics, help, localization and usage
 * collection, into one injectable object. Every service is injected eagerly and exposed through
 * get-only properties. Nothing is validated or transformed.
 */
using DPA.Core.SolutionComponents.DPA;
using DPA.Core;
using DPA.Core.Session;
using DPA.Core.ShellComponents;
using JetBrains.Application.I18n;
using JetBrains.Application.Processes;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Application.UI.Help;
using JetBrains.Platform.RdFramework.Impl;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Ide.Core.SolutionComponents
{
  /// <summary>
  /// Created once per solution by the component container, which supplies every constructor
  /// argument.
  /// </summary>
  [SolutionComponent]
  public class FrontendControllerComponents
  {
    public IDpaUsagesCollector DpaUsagesCollector { get; }
    public IShellLocks ShellLocks { get; }
    public ISettingsStore SettingsStore { get; }
    public IProcessStartInfoPatcher ProcessStartInfoPatcher { get;  }
    public IThreading Threading { get; }
    public SolutionModel SolutionModel { get;  }
    public ISolution Solution { get;  }
    public RdDispatcher RdDispatcher { get;  }
    public ISolutionStatistics Statistics { get; }
    public HelpSystem HelpSystem { get; }
    public ILocalizationEnvProvider LocalizationEnvProvider { get; }

    /// <summary>
    /// Unlike ContainerComponents, there are no null guards here. Each argument is stored exactly
    /// as received and cannot be replaced after construction.
    /// </summary>
    public  FrontendControllerComponents(IShellLocks shellLocks,
      ISettingsStore settingsStore,
      IProcessStartInfoPatcher processStartInfoPatcher,
      IThreading threading,
      SolutionModel solutionModel,
      ISolution solution,
      RdDispatcher rdDispatcher,
      ISolutionStatistics statistics, 
      HelpSystem helpSystem,
      IDpaUsagesCollector dpaUsagesCollector,
      ILocalizationEnvProvider localizationEnvProvider)
    {
      DpaUsagesCollector = dpaUsagesCollector;
      ShellLocks = shellLocks;
      SettingsStore = settingsStore;
      ProcessStartInfoPatcher = processStartInfoPatcher;
      Threading = threading;
      SolutionModel = solutionModel;
      Solution = solution;
      RdDispatcher = rdDispatcher;
      Statistics = statistics;
      HelpSystem = helpSystem;
      LocalizationEnvProvider = localizationEnvProvider;
    }
  }
}
