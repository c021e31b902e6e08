// Plays the IDE around 038's entry point: the solution's component container creates RiderIdeDpaEntryPoint with 037's and
// 038's solution components, the solution load runs its late listener, and the host plays the IDE frontend: it chooses the
// collector mode in DpaModel, serves the frontend's DPA model and asks the solution's process control flow to start the
// backend process (040) with that port; the backend connects to it and reports DPA and monitoring ready.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using DPA.Core.Session;
using DPA.Core.ShellComponents;
using DPA.Core.SolutionComponents;
using DPA.Core.SolutionComponents.DPA;
using JetBrains.Application.Components;
using JetBrains.Application.I18n;
using JetBrains.Application.Processes;
using JetBrains.Application.Settings;
using JetBrains.AvaloniaExternal.Backend;
using JetBrains.AvaloniaExternal.Core;
using JetBrains.DPA.Ide.Core.SolutionComponents;
using JetBrains.DPA.Ide.Rider.SolutionComponents;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Impl;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.Caches;
using JetBrains.ProjectModel.Tasks;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.Loggers;
using JetBrains.Util;
using JetBrains.Collections.Viewable;

namespace Host.Jobs
{
  public static class DpaIdeEntryPoint
  {
    /// <summary>The file in the solution's folder that holds the solution's settings.</summary>
    public const string SettingsFile = "settings.json";

    /// <summary>The solution with the entry point created as its component, loaded; returns the frontend's DPA model once the backend has connected.</summary>
    public static (HostSolution Solution, DpaRiderModel Frontend) Start(Lifetime lifetime, string folder)
    {
      JetBrains.Util.Logging.Logger.AttachRootListener(lifetime, new WarningsLog(), JetBrains.Diagnostics.LoggingLevel.WARN);
      // The IDE's UI culture, which the plug-ins' resource accessors (038's monitoring texts) watch.
      StandaloneCultureContextComponent.Ensure(lifetime);
      var shell = new ComponentContainer(lifetime).Register(new JetBrains.Application.Threading.Threading()).Register(new SolutionsManager())
        .Register(new JetBrains.Application.UI.Components.Clipboard()).Compose();
      var solution = new HostSolution(lifetime, shell) { SolutionDirectory = VirtualFileSystemPath.Parse(System.IO.Path.GetFullPath(folder), InteractionContext.Local) };
      // The solution's settings are those its folder keeps.
      System.IO.Directory.CreateDirectory(solution.SolutionDirectory.FullPath);
      var settings = new InMemorySettingsStore();
      settings.KeepInFile(lifetime, System.IO.Path.Combine(solution.SolutionDirectory.FullPath, SettingsFile));
      // The IDE's current solution, as the tool windows read it through the shell.
      JetBrains.ReSharper.Resources.Shell.Shell.Instance = shell;
      shell.GetComponent<SolutionsManager>().Solution = solution;
      var loggers = new ReflectionSerializersFacade().Activator.Activate<LoggerModel>();
      loggers.TraceCategories.Value = new List<string>();
      solution.Register(new SolutionModel(solution.GetProtocolSolution())).Register(loggers).Register(settings)
        .Register(new DotNetProcessStartInfoPatcher()).Register(new RdDispatcher(lifetime)).Register(new JetBrains.Application.UI.Help.HelpSystem())
        .Register(new SolutionStatistics(DispatchProxy.Create<IDpaUsagesCollector, DpaJob.UsagesNotCollected>()))
        .Register(DispatchProxy.Create<IDpaUsagesCollector, DpaJob.UsagesNotCollected>())
        .Register(DispatchProxy.Create<IMonitoringUsagesCollector, DpaJob.UsagesNotCollected>()).Register(new LocalizationEnv()).Register(new SolutionManagerBase()).Register(new DPA.Core.Util.Tasks.TaskSchedulerManager())
        // The IDE's services that 037's container components hand the DPA scopes.
        .Register(new JetBrains.IDE.UI.Extensions.Properties.ActionGroupHost()).Register(new JetBrains.Application.UI.ActionsRevised.Loader.ActionDefs())
        .Register(new JetBrains.IDE.UI.Extensions.Properties.BeControlsDataRuleProvider()).Register(new JetBrains.IDE.UI.IconHostBase())
        .Register(new JetBrains.DocumentManagers.DocumentManager()).Register(new JetBrains.ReSharper.Feature.Services.StackTraces.StackTracePathResolverCache())
        .Register(new DpaIdeToolWindows.PrintedOptionsDialog()).Register(new DbDriverManager()).Register(new ActiveConfiguration()).Register(new NoSymbols()).Register(new NoChecksums())
        .Register(new[]
        {
          typeof(JetBrains.TextControl.DocumentMarkup.DocumentMarkupManager), typeof(JetBrains.RdBackend.Common.Features.TextControls.TextControlHost),
          typeof(JetBrains.Application.changes.ChangeManager), typeof(RiderIdeCustomization), typeof(FilterSettings),
          typeof(RiderIdeDpaEntryPoint), typeof(IsIdeDpaEnabledComponent), typeof(IsIdeMonitoringEnabledComponent), typeof(ContainerComponents),
          typeof(SolutionScopeComponent), typeof(FrontendControllerComponents), typeof(FrontendMonitoringComponents), typeof(SolutionLoadTasksScheduler),
          typeof(SolutionCaches), typeof(PrioritySchedulers), typeof(JetBrains.ReSharper.Psi.PsiServices), typeof(JetBrains.ReSharper.Feature.Services.Navigation.FqnNavigation.FqnNavigator),
        }).Compose();
      Console.WriteLine($"solution components: {string.Join(", ", new[] { typeof(RiderIdeDpaEntryPoint), typeof(ContainerComponents) }.Select(t => t.Name))}");

      // The frontend: its DPA model served on this machine, the collector mode it chose, and the start of the backend process.
      var (frontend, port) = DpaBackendJob.ServeFrontend(lifetime);
      var dpaModel = solution.GetProtocolSolution().GetDpaModel();
      dpaModel.Enabled.Advise(lifetime, value => Console.WriteLine($"DpaModel: Enabled {value}"));
      dpaModel.MonitoringStartMode.Advise(lifetime, value => Console.WriteLine($"DpaModel: MonitoringStartMode {value}"));

      solution.GetComponent<RiderIdeDpaEntryPoint>().OnSolutionLoadAsLateAsPossibleAsync(lifetime, solution.GetComponent<SolutionLoadTasksScheduler>()).Wait();
      dpaModel.CollectorMode.Value = CollectorControllerMode.auto;
      var flow = new SolutionModel(solution.GetProtocolSolution()).CurrentSolution.GetOrCreateExtension("JetBrains.DPA.Protocol.Backend", () => new ProcessControlFlowModel());
      DpaBackendJob.WaitUntil(() => solution.GetComponent<SolutionScopeComponent>().NotificationsPublisher != null, TimeSpan.FromSeconds(30));
      // The scope builds the remote process component on the protocol's dispatcher: the start waits until it listens.
      using (var queued = new System.Threading.ManualResetEventSlim())
      {
        solution.GetComponent<RdDispatcher>().Queue(queued.Set);
        queued.Wait(TimeSpan.FromSeconds(30));
      }
      Console.WriteLine("controller scope built; frontend starts the backend process");
      flow.Start.Fire(new ExternalProcessFrontendPorts(port, 0));
      var ready = DpaBackendJob.WaitUntil(() => frontend.DpaReady.Value && frontend.MonitoringReady.Value, TimeSpan.FromSeconds(60));
      Console.WriteLine($"backend ready: {ready}");
      return (solution, frontend);
    }

    // The IDE's log: its warnings and errors print.
    private sealed class WarningsLog : JetBrains.Util.Logging.ILogEventListener
    {
      public void OnLogEvent(string text) => Console.WriteLine("Log: " + text.TrimEnd());
      public void Dispose() { }
    }

    // The solution's active configuration, as the IDE's solution structure has it.
    private sealed class ActiveConfiguration : JetBrains.ProjectModel.SolutionStructure.SolutionConfigurations.IActiveConfigurationManager
    {
      public JetBrains.Collections.Viewable.IViewableProperty<JetBrains.ProjectModel.SolutionStructure.SolutionConfigurations.ISolutionConfigurationAndPlatform> ActiveConfigurationAndPlatform { get; } =
        new ViewableProperty<JetBrains.ProjectModel.SolutionStructure.SolutionConfigurations.ISolutionConfigurationAndPlatform>(
          new JetBrains.ProjectModel.SolutionStructure.SolutionConfigurations.SolutionConfigurationAndPlatform("Debug", "Any CPU"));
    }

    // The solution's code model: the folder's files are not indexed here.
    private sealed class NoSymbols : JetBrains.ReSharper.Psi.Caches.ISymbolCache
    {
      public IEnumerable<JetBrains.ReSharper.Psi.IDeclaredElement> GetTypesAndNamespacesInFile(JetBrains.ReSharper.Psi.IPsiSourceFile sourceFile) => [];
      public IEnumerable<string> GetMembersByAttributeName(string attributeShortName) => [];
    }

    // No document is open in the editor, so none has a checksum.
    private sealed class NoChecksums : JetBrains.Common.Ide.Core.DocumentsMarkup.IDocumentChecksumsCache
    {
      public byte[] GetOrCalculateChecksum(JetBrains.DocumentModel.IDocument document, Guid algorithmId) => [];
    }

    private sealed class LocalizationEnv : ILocalizationEnvProvider
    {
      public IReadOnlyDictionary<string, string> GetEnvironmentVariables() => new Dictionary<string, string>();
    }
  }
}
