// Plays the IDE's and the collector's side of the dynamic program analysis: builds the solution scope over its DPA
// folder (ids handed out persist across runs) and the IDE's DPA settings (035's, over the solution's settings store),
// and the processing scope of a build configuration; a session starts through that scope, whose session scope
// inspects its runtime events; prints the suspicions they find with their stacks and the issues they match in the
// folder (a second run finds the same issues again), then the ready issues over the thresholds, with a threshold
// lowered, a method filtered out and, through 035's codebase filter over the IDE's code model, an issue suppressed by
// an attribute on its method.
using System;
using System.Collections.Generic;
using DPA.Core.Assembler;
using System.IO;
using System.Linq;
using System.Reflection;
using DPA.Core.ShellComponents;
using System.Threading;
using DPA.Core.Presentation;
using DPA.Core.Processing;
using DPA.Core.SolutionComponents.DPA;
using DPA.Core.Util.Tasks;
using JetBrains.Collections.Viewable;
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using DPA.Core.Model;
using DPA.Core.Session;
using DPA.Core.Session.Impl;
using DPA.Core.Model.Id;
using DPA.Core.Util;
using JetBrains.Util.Concurrency.Threading;
using DPA.Core.Session.Metadata;
using DPA.Core.SolutionComponents;
using DPA.Core.Storage;
using DPA.Core.Storage.Impl;
using DPA.Core.DataCollector;
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;
using DPA.Core.Processing.Impl;
using DPA.Core.Processing.Impl.SuspicionMatcherService;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Lifetimes;
using JetBrains.Util;
using DPA.Core.ControllerScope;
using DPA.Core.DataSessionScope;
using DPA.Core.Presentation.Impl;
using DPA.Core.Settings;
using JetBrains.Application.changes;
using JetBrains.Application.Components;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.DataFlow;
using JetBrains.Metadata.Reader.API;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Psi;
using JetBrains.ReSharper.Psi.Caches;

namespace Host.Jobs
{
  public class DpaJob : IHostJob
  {
    public string Name => "dpa";

    public string Usage => "<folder>: DPA storage in the folder (ids go on from the last run); a session's suspicions with their stacks, stored as issues; the ready issues over the thresholds, a threshold lowered, a method filtered out, an issue suppressed for its method left out";

    public int Run(string[] args)
    {
      if (args.Length != 1)
      {
        Console.Error.WriteLine($"usage: Host {Name} {Usage}");
        return 1;
      }

      using (var definition = new LifetimeDefinition())
      {
        var lifetime = definition.Lifetime;
        // The shell's part: the schedulers the DPA scopes run their work on.
        var shell = new Builder("Shell", new object[] { BuildStage.Cache, BuildStage.Initialize, BuildStage.Create });
        shell.Treat<Lifetime>().AsInstance(lifetime);
        shell.Treat<ITaskSchedulerManager>().AsCreated<TaskSchedulerManager>().AsSingleton(lifetime);
        shell.Treat<PrioritySchedulers>().AsIs().AsSingleton(lifetime);
        shell.Treat<ILogger>().AsInstance(JetBrains.Util.Logging.Logger.GetLogger("DPA"));
        // The IDE's usage statistics logger, with DPA's counter collector over it.
        var usages = new JetBrains.UsageStatistics.FUS.EventLog.Fus.FeatureUsageLogger();
        shell.Treat<ISolutionStatistics>().AsInstance(new SolutionStatistics(new DpaUsagesCollector(usages)));
        // The IDE's solution: its settings store, its code model (the host's own sample shop) and its DPA settings.
        var ideSolution = new HostSolution(lifetime, new ComponentContainer(lifetime));
        ideSolution.Register(new JetBrains.Application.Threading.Threading()).Register(new InMemorySettingsStore()).Register(new PsiServices())
          .Register(new ReflectionCodeModel(typeof(DpaJob).Assembly)).Compose();
        var ide = IdeSolution(lifetime, ideSolution, shell);
        var solution = new SolutionScope(lifetime, new MainThreadLifetime(lifetime),
          new HostDpaScopeConfigurator(Path.GetFullPath(args[0])), ide);

        var ids = solution.Builder.Build<IIdGenerator>();
        Console.WriteLine($"session {ids.NextSessionId()}, issue {ids.NextIssueId()}, occurrence {ids.NextSuspicionId()}");

        var configuration = new BuildConfigurationInfo(new BuildConfigurationId("Debug|Any CPU"), "Debug");
        var processingScope = solution.GetOrCreateProcessingScopeImpl(configuration).Result;
        var processing = processingScope.Builder;
        var matchers = processing.Build<ISuspicionMatcherService>();
        matchers.OnNewIssue.Advise(lifetime, issue => PrintIssue("new issue", issue));
        matchers.OnExistingIssue.Advise(lifetime, issue => PrintIssue("stored issue found again", issue));

        // As the backend starts its processing scope: the stored issues load, the storage is cleaned, then the scope is ready.
        var ready = processing.Build<IReadyIssuesProvider>();
        processingScope.InitBackend();
        PrintReadyIssues("ready issues stored by earlier runs", ready, 0);

        FeedSession(lifetime, shell, processingScope, configuration);
        var thresholds = ide.Build<IThresholdSettings>();
        PrintReadyIssues($"ready issues over the thresholds (closure {thresholds.Thresholds.Value[IssueType.AllocationClosure]} bytes)", ready, 3);

        thresholds.SetThreshold(IssueType.AllocationClosure, 100 * 1024);
        PrintReadyIssues("closure threshold lowered to 100 KB", ready, 4);

        ((FilterSettings) ide.Build<IFilterSettings>()).AddExcludeFilter(new IssueFilter("*", "*", "*", "ReadReport"));
        PrintReadyIssues("methods named ReadReport filtered out", ready, 3);

        // The codebase filter finds the suppress-message attribute on LoadOrders in the IDE's code model: its SQL
        // command duration issue for the UPDATE command leaves the active issues, the SELECT command's count issue stays.
        var active = ActiveIssues(processing, 2);
        Console.WriteLine($"ready issues with those suppressed for their methods left out: {active.Count}");
        foreach (var issue in active.OrderBy(issue => issue.Type.ToString()))
          Console.WriteLine($"  {issue.IssueId} {issue.Type} in {issue.StackTrace.StackFrames[0].Method.NameParts}");
        Console.WriteLine($"usage statistics logged: {string.Join(", ", usages.Logged)}");
      }
      Console.WriteLine($"stored in {Path.GetFullPath(args[0])}");
      return 0;
    }

    /// <summary>The codebase filter's active issues: the ready issues less those suppressed for a method of their stack.</summary>
    private static List<Issue> ActiveIssues(Builder processing, int expected)
    {
      var filter = processing.Build<ICodebaseFilterService>();
      for (var i = 0; i < 250 && filter.ActiveIssues.Count != expected; i++)
        Thread.Sleep(20);
      return filter.ActiveIssues.Values.ToList();
    }

    // The ready issues once the provider is ready and holds the expected count (their filters run on the schedulers).
    private static void PrintReadyIssues(string what, IReadyIssuesProvider ready, int expected)
    {
      var state = ProcessingState.Processing;
      ready.State.Subscribe(Lifetime.Eternal, value => state = value);
      for (var i = 0; i < 250 && (state != ProcessingState.Ready || ready.ActualIssues.Count != expected); i++)
        Thread.Sleep(20);
      Console.WriteLine($"{what}: {ready.ActualIssues.Count} ({state})");
      foreach (var issue in ready.ActualIssues.Values.OrderBy(issue => issue.Type.ToString()))
        Console.WriteLine($"  {issue.IssueId} {issue.Type} in {issue.StackTrace.StackFrames[0].Method.NameParts}, last {issue.LastOccurrence.Metric}");
    }

    // A data session scope: the collector (played by DpaCollector) writes the session's streaming storage; the session
    // starts through the processing scope, as the mediator starts the sessions the IDE announces: it builds the session
    // scope, whose inspections get the events the session's data provider decodes once started, and whose suspicion
    // filter hands their suspicions to the matchers; the session is active until its inspections are done.
    private static void FeedSession(Lifetime lifetime, Builder shell, ProcessingScope processing, BuildConfigurationInfo configuration)
    {
      var parent = new Builder("Session", new object[] { BuildStage.Cache, BuildStage.Initialize, BuildStage.Create }, shell);
      parent.Treat<ISessionSignals>().AsInstance(new SessionSignals());
      parent.Treat<SequentialScheduler>().AsInstance(new SequentialScheduler("DpaSession"));
      var scope = new DPA.Core.DataSessionScope.DataSessionScope(lifetime, new MediatorSessionId(1), new NullSessionStatistics(), parent);
      var builder = ((IDataSession) scope).Builder;

      var storage = scope.StreamingStorage.OpenReadWrite(lifetime);
      DpaCollector.WriteSections(lifetime, storage);
      DpaCollector.WriteEvents(lifetime, storage);

      var methods = builder.Build<ISessionMethods>();
      var modules = builder.Build<ISessionModules>();
      using var inspected = new ManualResetEventSlim();
      processing.Builder.Build<IActiveSessionsEvents>().Sessions.AddRemove.Advise(lifetime, args =>
      {
        if (args.Action == AddRemove.Remove)
          inspected.Set();
        else
          ((SessionScope) args.Value).Builder.Build<IInspector>().OnSuspicion.Advise(lifetime, suspicion => PrintSuspicion(suspicion, methods, modules));
      });
      var arguments = new IProcessorFacade.SessionStartingArgs(configuration, new ProcessInfo(Environment.ProcessPath, Environment.ProcessId),
        false, false, false, false, false);
      processing.SessionStarting(arguments, scope, new ProcessLifetime(lifetime, Environment.ProcessId, new ProcessListenerEvents())).Wait();

      // The session's data provider reads what the collector wrote until its stop event.
      scope.StartSession();
      if (!inspected.Wait(TimeSpan.FromSeconds(30)))
        Console.WriteLine("the session's events were not all inspected in time");
      Console.WriteLine("inspections: Ready");
    }

    private static void PrintSuspicion(Suspicion suspicion, ISessionMethods methods, ISessionModules modules)
    {
      var payload = suspicion switch
      {
        Suspicion<AllocationIssuePayload, AllocationOccurrencePayload> allocation => allocation.IssuePayload.AllocatedTypeName,
        Suspicion<SqlCommandTextIssuePayload, TotalCountOccurrencePayload> command => $"`{command.IssuePayload.CommandText}`",
        Suspicion<SqlCommandTextIssuePayload, DurationOccurrencePayload> duration => $"`{duration.IssuePayload.CommandText}`, up to {duration.OccurrencePayload.MaxDuration.TotalMilliseconds} ms",
        _ => ""
      };
      Console.WriteLine($"suspicion {suspicion.IssueType}: {payload}, metric {suspicion.Metric}");
      foreach (var frame in suspicion.RuntimeStackTrace.StackFrames)
      {
        var method = methods.GetMetadataMethod(frame.ManagedMethodIndex);
        var where = frame.SequencePoint is { } point
          ? $"{Path.GetFileName(modules.GetMetadataModule(method.MetadataModuleIndex).ModulePdb.GetDebugDocument(point.DocumentIndex).URL)}:{point.DocumentPositions[0].StartLine}"
          : "library code";
        Console.WriteLine($"    at {method.MethodNameParts} ({where})");
      }
    }

    private static void PrintIssue(string what, SessionIssue issue)
    {
      var frame = issue.StackTrace.StackFrames[0];
      Console.WriteLine($"  {what}: {issue.IssueId} {issue.Type} in {frame.Method.NameParts}, stack {issue.StackTrace.Id}, " +
                        $"last {issue.LastOccurrence.Metric}, max {issue.MaxOccurrence.Metric}");
    }

    // Plays the backend's scope configurator: the DPA folder; the settings the IDE holds come from the parent builder; the
    // processing scope gets the components the backend and the IDE frontend register.
    private class HostDpaScopeConfigurator : IDpaScopeConfigurator
    {
      private readonly string myFolder;

      public HostDpaScopeConfigurator(string folder) => myFolder = folder;

      public void SetupSolutionScope(SolutionScope scope, Lifetime lifetime)
      {
        scope.Builder.TreatOverride<IScopeRunner>().AsCreated<OnPlaceScopeRunner>().AsSingleton(lifetime);
        scope.Builder.Treat<IStorageLocation>().AsInstance(new FolderStorageLocation(myFolder));
      }

      public void SetupProcessingScope(ProcessingScope scope, Lifetime lifetime)
      {
        scope.RegisterBackendProcessingScopeComponents(lifetime);
        scope.RegisterFrontendProcessingScopeComponents(lifetime);
      }

      public void SetupPresentationScope(PresentationScope scope, Lifetime lifetime) => throw new NotSupportedException();
    }

    // The IDE's usage statistics, which this host does not collect.
    public class UsagesNotCollected : DispatchProxy
    {
      protected override object Invoke(MethodInfo method, object[] args) =>
        method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
    }

    /// <summary>
    /// The IDE's solution as the DPA scopes ask for it: the solution, its locks, settings store and code model index, and
    /// 035's DPA settings over that store, as the IDE's DPA solution scope registers them. The thresholds this host's
    /// sample shop is measured against are stored in the settings first.
    /// </summary>
    public static Builder IdeSolution(Lifetime lifetime, HostSolution solution, params Builder[] parents)
    {
      var store = solution.GetComponent<ISettingsStore>();
      var stored = store.BindToContextLive(lifetime, ContextRange.ApplicationWide);
      foreach (var type in new[] { IssueType.AllocationClosure, IssueType.AllocationLoh, IssueType.AllocationTopSoh })
        stored.SetIndexedValue(DpaSettings.ThresholdsExpr, type, 1024L * 1024);
      stored.SetIndexedValue(DpaSettings.ThresholdsExpr, IssueType.SqlCommandCount, 3L);

      var builder = new Builder("IdeSolution", new object[] { BuildStage.Cache, BuildStage.Initialize, BuildStage.Create }, parents);
      builder.Treat<Lifetime>().AsInstance(lifetime);
      builder.Treat<ISolution>().AsInstance(solution);
      builder.Treat<IShellLocks>().AsInstance(solution.Locks);
      builder.Treat<SolutionManagerBase>().AsInstance(new SolutionManagerBase());
      builder.Treat<ISettingsStore>().AsInstance(store);
      builder.Treat<ISymbolCache>().AsCreatedWith(() => solution.GetComponent<ISymbolCache>());
      builder.Treat<ChangeManager>().AsInstance(new ChangeManager());
      builder.Treat<IScopeRunner>().AsCreated<OnPlaceScopeRunner>().AsSingleton(lifetime);
      builder.Treat<IIssueTypeServiceLocator<IIssueThresholdSettings>>().AsInstance(new IssueTypeServiceLocator<IIssueThresholdSettings>(
        new Dictionary<IssueType, IIssueThresholdSettings>
        {
          [IssueType.AllocationClosure] = new ClosureAllocationIssueThresholdSettings(), [IssueType.AllocationLoh] = new LohAllocationIssueThresholdSettings(),
          [IssueType.AllocationTopSoh] = new TopSohAllocationIssueThresholdSettings(), [IssueType.SqlCommandCount] = new SqlCommandCountIssueThresholdSettings(),
          [IssueType.SqlRecordCount] = new SqlRecordCountIssueThresholdSettings(), [IssueType.SqlConnectionCount] = new SqlConnectionCountIssueThresholdSettings(),
          [IssueType.SqlCommandDuration] = new SqlCommandDurationIssueThresholdSettings(),
          [IssueType.AspControllerActionDuration] = new AspControllerActionDurationIssueThresholdSettings(),
          [IssueType.AspHandlerDuration] = new AspHandlerDurationIssueThresholdSettings(),
          [IssueType.AspViewComponentDuration] = new AspViewComponentDurationIssueThresholdSettings()
        }));
      builder.Treat<ISqlDisableDevartMonitor>().AsCreated<SqlDisableDevartMonitor>().AsSingleton(lifetime);
      builder.Treat<IAspAutoDisabledSettings>().AsCreated<AspAutoDisabledSettings>().AsSingleton(lifetime);
      builder.Treat<IThresholdSettings>().AsCreated<ThresholdSettings>().AsSingleton(lifetime);
      builder.Treat<IOutdateSettings>().AsCreated<OutdateSettings>().AsSingleton(lifetime);
      builder.Treat<IEnableInspectionsSettings>().AsCreated<EnableInspectionsSettings>().AsSingleton(lifetime);
      builder.Treat<IFilterSettings>().AsCreated<FilterSettings>().AsSingleton(lifetime);
      return builder;
    }

    // The IDE's code model of the solution's code (here the host's own sample shop, read by reflection): the symbol cache's
    // index of attributed members, the types by CLR name with their methods, and the attributes applied to those.
    public sealed class ReflectionCodeModel : ISymbolCache, ISymbolScope
    {
      private const BindingFlags Declared = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly;
      private readonly Assembly myAssembly;

      public ReflectionCodeModel(Assembly assembly) => myAssembly = assembly;

      public IEnumerable<IDeclaredElement> GetTypesAndNamespacesInFile(IPsiSourceFile sourceFile) => [];

      public IEnumerable<string> GetMembersByAttributeName(string attributeShortName) =>
        myAssembly.GetTypes().SelectMany(type => type.GetMethods(Declared))
          .Where(method => method.CustomAttributes.Any(attribute => attribute.AttributeType.Name == attributeShortName)).Select(method => method.Name);

      public IEnumerable<ITypeElement> GetTypeElementsByCLRName(string clrName) =>
        myAssembly.GetType(clrName) is { } type ? [new TypeElement(type)] : [];

      private sealed class TypeElement(Type type) : ITypeElement
      {
        public string ShortName => type.Name;
        public string ClrName => type.FullName;
        public IEnumerable<ITypeMember> GetMembers() => type.GetMethods(Declared).Select(method => new Method(this, method));
      }

      private sealed class Method(TypeElement type, MethodInfo method) : IMethod, IAttributesOwner
      {
        public string ShortName => method.Name;
        public bool IsAbstract => method.IsAbstract;
        public ITypeElement GetContainingType() => type;

        public IList<IAttributeInstance> GetAttributeInstances(IClrTypeName clrName, AttributesSource attributesSource) =>
          method.CustomAttributes.Where(attribute => attribute.AttributeType.FullName == clrName.FullName)
            .Select(attribute => (IAttributeInstance) new AttributeInstance(attribute)).ToList();
      }

      private sealed class AttributeInstance(CustomAttributeData attribute) : IAttributeInstance
      {
        public AttributeValue PositionParameter(int index) =>
          new(index < attribute.ConstructorArguments.Count ? new ConstantValue(attribute.ConstructorArguments[index].Value) : null);

        public AttributeValue NamedParameter(string name) =>
          new(attribute.NamedArguments.Where(argument => argument.MemberName == name).Select(argument => new ConstantValue(argument.TypedValue.Value)).FirstOrDefault());
      }
    }

    private class FolderStorageLocation : IStorageLocation
    {
      public FolderStorageLocation(string path) => Directory = FileSystemPath.Parse(path);
      public FileSystemPath Directory { get; }
    }
  }
}
