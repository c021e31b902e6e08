// Plays the IDE's and the collector's side of the dynamic program analysis: gives the solution scope its DPA
// folder, builds the storage the way the solution scope registers it (ids handed out persist across runs), and
// feeds a session's runtime events to its inspections, prints the suspicions they find with their stacks, and
// matches them against the issues stored in the folder (a second run finds the same issues again).
using System;
using System.Collections.Generic;
using DPA.Core.Assembler;
using JetBrains.Common.Util.DataPipes;
using System.IO;
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.DataCollector.Dal.Sql;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Session;
using DPA.Core.Session.Impl;
using DPA.Core.Session.Impl.Inspections.Sql;
using DPA.Core.SolutionComponents;
using DPA.Core.Storage;
using DPA.Core.Storage.Impl;
using DPA.Core.DataCollector;
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;
using DPA.Core.Processing.Impl;
using DPA.Core.Processing.Impl.SuspicionMatcherService;
using DPA.Core.Processing.Impl.SuspicionMatcherService.Matchers;
using DPA.Core.Session.Impl.Inspections;
using DPA.Core.Storage.Dal.Issues;
using DPA.Core.Model.Issues;
using DPA.Core.Session.Impl.Inspections.MemoryAllocations;
using DPA.Core.Session.Impl.Stacktrace;
using DPA.Core.Session.Metadata;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace Host.Jobs
{
  public class DpaJob : IHostJob
  {
    public string Name => "dpa";

    public string Usage => "<folder>: DPA storage in the folder (ids go on from the last run); a session's suspicions with their stacks, stored as issues";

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
        var builder = new Builder("SolutionScope", new[] { BuildStage.Cache, BuildStage.Initialize, BuildStage.Create });
        builder.Treat<Lifetime>().AsInstance(lifetime);
        builder.Treat<IStorageLocation>().AsInstance(new FolderStorageLocation(Path.GetFullPath(args[0])));
        // As the solution scope registers them.
        builder.Treat<IStorage>().AsCreated<DPA.Core.Storage.Impl.Storage>().AsSingleton(lifetime);
        builder.Treat<IStorageScope>().AsCreatedWith(() => builder.Build<IStorage>());
        builder.Treat<IIdGenerator>().AsCreated<IdGenerator>().AsSingleton(lifetime);

        var ids = builder.Build<IIdGenerator>();
        Console.WriteLine($"session {ids.NextSessionId()}, issue {ids.NextIssueId()}, occurrence {ids.NextSuspicionId()}");

        var configuration = new BuildConfigurationInfo(new BuildConfigurationId("Debug|Any CPU"), "Debug");
        var scope = builder.Build<IStorage>().GetBuildConfigurationStorageScope(configuration);
        var configurationIds = new IdGenerator(scope, lifetime);
        Console.WriteLine($"{configuration.Name}: session {configurationIds.NextSessionId()}");

        // As the processing scope registers them for the build configuration, one matcher per issue type.
        var strings = new StringStorage(scope, ids);
        var metadataCache = new MetadataCache(new MetadataStorage(scope, ids), strings);
        var suspicionCache = new SuspicionCache(metadataCache, new SuspicionStorage(scope, ids), strings);
        var issueStorage = new IssueStorage(scope);
        ISuspicionMatcher Allocations(IssueType type) => new SuspicionMatcher<AllocationIssuePayload, AllocationOccurrencePayload>(
          new AllocationIssuePersistenceHelper(suspicionCache, issueStorage, new IssuePayloadStorage<AllocationDalIssuePayload>(scope, ids, type),
            new OccurrenceStorage<AllocationDalOccurrencePayload>(scope, ids, type), strings, type));
        var matchers = new Dictionary<IssueType, ISuspicionMatcher>
        {
          [IssueType.AllocationClosure] = Allocations(IssueType.AllocationClosure),
          [IssueType.AllocationLoh] = Allocations(IssueType.AllocationLoh),
          [IssueType.AllocationTopSoh] = Allocations(IssueType.AllocationTopSoh),
          [IssueType.SqlCommandCount] = new SuspicionMatcher<SqlCommandTextIssuePayload, TotalCountOccurrencePayload>(
            new SqlCommandCountIssuePersistenceHelper(suspicionCache, issueStorage,
              new IssuePayloadStorage<SqlCommandTextDalIssuePayload>(scope, ids, IssueType.SqlCommandCount),
              new OccurrenceStorage<TotalCountDalOccurrencePayload>(scope, ids, IssueType.SqlCommandCount), strings,
              IssueType.SqlCommandCount))
        };
        foreach (var matcher in matchers.Values)
        {
          matcher.OnNewIssue.Advise(lifetime, issue => PrintIssue("new issue", issue));
          matcher.OnExistingIssue.Advise(lifetime, issue => PrintIssue("stored issue found again", issue));
        }

        FeedSession(lifetime, matchers);
      }
      Console.WriteLine($"stored in {Path.GetFullPath(args[0])}");
      return 0;
    }

    // A data session as the data session scope registers it: the collector (played by DpaCollector) writes the
    // session's streaming storage, the runtime events reach the inspections, which resolve their stacks through
    // the call tree when streaming finishes.
    private static void FeedSession(Lifetime lifetime, Dictionary<IssueType, ISuspicionMatcher> matchers)
    {
      var builder = new Builder("DataSessionScope", new[] { BuildStage.Cache, BuildStage.Initialize, BuildStage.Create });
      builder.Treat<Lifetime>().AsInstance(lifetime);
      builder.Treat<SessionId>().AsInstance(new SessionId(1));
      builder.Treat<ISessionStatistics>().AsInstance(new NullSessionStatistics());
      builder.Treat<IStreamingStorage>().AsCreated<StreamingStorage>().AsSingleton(lifetime);
      builder.Treat<IStreamingSections>().AsCreated<StreamingSections>().AsSingleton(lifetime);
      builder.Treat<IClrEvents>().AsCreated<ClrEvents>().AsSingleton(lifetime);
      builder.Treat<ISessionModules>().AsCreated<SessionModules>().AsSingleton(lifetime);
      builder.Treat<ISessionMethods>().AsCreated<SessionMethods>().AsSingleton(lifetime);
      builder.Treat<IStackframeResolver>().AsCreated<StackframeResolver>().AsSingleton(lifetime);
      builder.Treat<ICallTree>().AsCreated<CallTree>().AsSingleton(lifetime);
      builder.Treat<IDataEventsProvider>().AsCreated<DataEventsProvider>().AsSingleton(lifetime);
      builder.Treat<IExecutingCommandCache>().AsCreated<ExecutingCommandCache>().AsSingleton(lifetime);

      var storage = builder.Build<IStreamingStorage>();
      DpaCollector.WriteSections(lifetime, storage.OpenReadWrite(lifetime));
      // The session's data provider attaches to the storage once the collector started writing.
      var sections = builder.Build<IStreamingSections>();
      sections.AttachStreaming(lifetime);
      sections.LoadSections(section => Console.WriteLine($"section {section.Type} left to the event processors"));

      var clrEvents = (ClrEvents) builder.Build<IClrEvents>();
      var methods = builder.Build<ISessionMethods>();
      var modules = builder.Build<ISessionModules>();
      var callTree = builder.Build<ICallTree>();
      var events = builder.Build<IDataEventsProvider>();
      var sessionId = builder.Build<SessionId>();
      // One inspection per issue type, joined by the session's inspector.
      var inspector = new Inspector(lifetime, sessionId, DataProviders.CreateAsyncGroup(), new IssueTypeServiceLocator<IInspection>(
        new Dictionary<IssueType, IInspection>
        {
          [IssueType.AllocationClosure] = new ClosureInspection(lifetime, events, sessionId, callTree),
          [IssueType.AllocationLoh] = new LohInspection(lifetime, events, sessionId, callTree),
          [IssueType.AllocationTopSoh] = new TopSohInspection(lifetime, events, sessionId, callTree),
          [IssueType.SqlCommandCount] = new SqlCommandCountInspection(lifetime, events, sessionId, callTree)
        }));
      var session = new InspectedSession(sessionId, modules, new SessionMetadata(modules, methods), inspector.OnSuspicion);
      inspector.OnSuspicion.Advise(lifetime, suspicion =>
      {
        PrintSuspicion(suspicion, methods, modules);
        matchers[suspicion.IssueType].HandleSuspicion(suspicion, session);
      });
      inspector.ProcessingState.Advise(lifetime, state => Console.WriteLine($"inspections: {state}"));

      const uint thread = 7;
      clrEvents.SessionStarted.Fire(new SessionStarted(Environment.ProcessId, true, 10_000_000, DateTime.UtcNow, 0));
      foreach (var offsets in DpaCollector.MethodOffsets())
        clrEvents.OnMethodOffsets.Fire(offsets);
      clrEvents.OnAllocationTickWithCallstack.Fire(100, new EventWithCallstack<AllocationTick>(
        new AllocationTick(0, 102_400, AllocationTick.SohAllocationKind, 1, "Host.Jobs.DpaCollector+SampleShop+<>c__DisplayClass3_0"), DpaCollector.BuildFilterNode));
      clrEvents.OnAllocationTickWithCallstack.Fire(110, new EventWithCallstack<AllocationTick>(
        new AllocationTick(0, 2_097_152, AllocationTick.LohAllocationKind, 2, "System.Byte[]"), DpaCollector.ReadReportNode));
      for (var i = 0; i < 3; i++)
      {
        var command = Guid.NewGuid();
        const string text = "SELECT * FROM Orders WHERE Id = @id";
        // Reported by EF Core and by SqlClient under it: the inspections see it once.
        clrEvents.OnCommandExecutingWithCallstack.Fire(200 + (ulong) i * 10, new EventWithCallstack<CommandExecuting>(
          new CommandExecuting(SqlProviderType.EfCore, thread, command, text), DpaCollector.ExecuteReaderNode));
        clrEvents.OnCommandExecutingWithCallstack.Fire(201 + (ulong) i * 10, new EventWithCallstack<CommandExecuting>(
          new CommandExecuting(SqlProviderType.SqlClient, thread, command, text), DpaCollector.ExecuteReaderNode));
        clrEvents.OnCommandExecuted.Fire(205 + (ulong) i * 10, new CommandExecuted(thread, command, TimeSpan.FromMilliseconds(4)));
      }
      clrEvents.EventsFinished.Fire();
    }

    private static void PrintSuspicion(Suspicion suspicion, ISessionMethods methods, ISessionModules modules)
    {
      var payload = suspicion switch
      {
        Suspicion<AllocationIssuePayload, AllocationOccurrencePayload> allocation => allocation.IssuePayload.AllocatedTypeName,
        Suspicion<SqlCommandTextIssuePayload, TotalCountOccurrencePayload> command => $"`{command.IssuePayload.CommandText}`",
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

    // The session as its session scope (not built yet) hands it to the matchers.
    private class InspectedSession : ISession
    {
      public InspectedSession(SessionId id, ISessionModules modules, ISessionMetadata metadata, JetBrains.Collections.Viewable.ISignal<Suspicion> onSuspicion)
      {
        Id = id;
        Modules = modules;
        Metadata = metadata;
        OnSuspicion = onSuspicion;
      }

      public ISessionModules Modules { get; }
      public JetBrains.Collections.Viewable.ISignal<Suspicion> OnSuspicion { get; }
      public ISessionMetadata Metadata { get; }
      public event Action EvSessionFinished { add { } remove { } }
      public SessionId Id { get; }
      public SessionInfo Info { get; } = new SessionInfo(Environment.ProcessPath, DateTime.UtcNow);
    }

    private class FolderStorageLocation : IStorageLocation
    {
      public FolderStorageLocation(string path) => Directory = FileSystemPath.Parse(path);
      public FileSystemPath Directory { get; }
    }
  }
}
