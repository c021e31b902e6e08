/*
 * Round-trips each of ten issue types through the protocol model. The issue is written by that
 * type's backend persistence into a fresh protocol processing scope and read back by the matching
 * IDE-side loader, which fills a dictionary. The theory rows pair the issue type with an issue
 * factory, a persistence factory and a loader factory. The persistence interns strings through a
 * StringStorage backed by file storage in a per-run temp folder, which is deleted afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;
using DPA.Core.Storage.Impl;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Rd.Reflection;
using JetBrains.Util;

namespace JetBrains.DPA.Protocol.Core.Tests
{
  public class IssueRoundTripTests
  {
    /// <summary>
    /// Points the storage at a given folder.
    /// </summary>
    private class Location : global::DPA.Core.Storage.IStorageLocation
    {
      public Location(string path) => Directory = FileSystemPath.Parse(path);
      public FileSystemPath Directory { get; }
    }

    /// <summary>
    /// Gives every loader constructor one shape, so theory rows can carry them as data.
    /// </summary>
    public delegate IIssueLoader LoaderFactory(IMetadataLoader loader, DpaProtocolProcessingScope scope, Lifetime lifetime);

    /// <summary>
    /// Packs one theory row. The issue is handed over as a factory, so each run builds fresh
    /// objects. Its three occurrences share one payload and session and differ only in their ids.
    /// </summary>
    private static object[] Case<TIssuePayload, TOccurrencePayload>(IssueType type, TIssuePayload payload, TOccurrencePayload occurrence,
      Func<DpaProtocolProcessingScope, ProtocolPersistence, IIssueProtocolPersistence> persistence, LoaderFactory loader)
      where TIssuePayload : IIssuePayload<TIssuePayload> where TOccurrencePayload : IOccurrencePayload
    {
      Func<Issue> issue = () =>
      {
        var method = new Method(new MethodId(3), new Module(new ModuleId(4), "App.dll"), new MethodNameParts(new MethodNamePartsId(5), "App.Orders", "Load", "void ()"), null);
        var session = new SessionInfo(new SessionId(6), "App", "/app/App", new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc));
        Occurrence<TOccurrencePayload> Occurrence(long id) => new Occurrence<TOccurrencePayload>(new OccurrenceId(id), occurrence, session);
        // Occurrences 10, 11 and 12 are passed in this order; the test later expects the max
        // occurrence to come back with id 11, the second one here. The stack has one frame, with
        // method Load of App.Orders.
        return new Issue<TIssuePayload, TOccurrencePayload>(new IssueId(1), type, payload, Occurrence(10), Occurrence(11), Occurrence(12),
          new StackTrace(new StackTraceId(7), new[] { new StackFrame(new StackFrameId(8), method, null, 4) }));
      };
      return new object[] { type, issue, persistence, loader };
    }

    public static IEnumerable<object[]> IssueTypes()
    {
      // A single duration payload is shared by the SQL command duration row and the three ASP
      // duration rows.
      var duration = new DurationOccurrencePayload(TimeSpan.FromMilliseconds(900), TimeSpan.FromSeconds(2), 3, 2, TimeSpan.FromMilliseconds(500));
      var allocation = new AllocationIssuePayload("System.Byte[]");
      var command = new SqlCommandTextIssuePayload("select * from Orders");
      // Each row pairs a type with its own persistence and loader classes. A mismatched pair would
      // write into maps the loader does not read, and the lookup of issue 1 would fail.
      yield return Case(IssueType.AllocationClosure, allocation, new AllocationOccurrencePayload(4096), (s, p) => new ClosureAllocationIssueProtocolPersistence(s, p), (l, s, t) => new ClosureAllocationIssueLoader(l, s, t));
      yield return Case(IssueType.AllocationLoh, allocation, new AllocationOccurrencePayload(90000), (s, p) => new LohAllocationIssueProtocolPersistence(s, p), (l, s, t) => new LohAllocationIssueLoader(l, s, t));
      yield return Case(IssueType.AllocationTopSoh, allocation, new AllocationOccurrencePayload(512), (s, p) => new TopSohAllocationIssueProtocolPersistence(s, p), (l, s, t) => new TopSohAllocationIssueLoader(l, s, t));
      yield return Case(IssueType.SqlCommandCount, command, new TotalCountOccurrencePayload(40), (s, p) => new SqlCommandCountIssueProtocolPersistence(s, p), (l, s, t) => new SqlCommandCountIssueLoader(l, s, t));
      yield return Case(IssueType.SqlRecordCount, command, new SqlRecordCountOccurrencePayload(700, 900, 2, 1, 500), (s, p) => new SqlRecordCountIssueProtocolPersistence(s, p), (l, s, t) => new SqlRecordCountIssueLoader(l, s, t));
      yield return Case(IssueType.SqlConnectionCount, new SqlConnectionStringIssuePayload("Server=db"), new TotalCountOccurrencePayload(12), (s, p) => new SqlConnectionCountIssueProtocolPersistence(s, p), (l, s, t) => new SqlConnectionCountIssueLoader(l, s, t));
      yield return Case(IssueType.SqlCommandDuration, command, duration, (s, p) => new SqlCommandDurationIssueProtocolPersistence(s, p), (l, s, t) => new SqlCommandDurationIssueLoader(l, s, t));
      yield return Case(IssueType.AspControllerActionDuration, new EmptyIssuePayload(), duration, (s, p) => new AspControllerActionDurationIssueProtocolPersistence(s, p), (l, s, t) => new AspControllerActionDurationIssueLoader(l, s, t));
      yield return Case(IssueType.AspHandlerDuration, new EmptyIssuePayload(), duration, (s, p) => new AspHandlerDurationIssueProtocolPersistence(s, p), (l, s, t) => new AspHandlerDurationIssueLoader(l, s, t));
      yield return Case(IssueType.AspViewComponentDuration, new EmptyIssuePayload(), duration, (s, p) => new AspViewComponentDurationIssueProtocolPersistence(s, p), (l, s, t) => new AspViewComponentDurationIssueLoader(l, s, t));
    }

    // Each issue type written by the backend's persistence into the protocol maps comes back from the IDE side's
    // loader with its payloads, strings, session and stack.
    [Theory]
    [MemberData(nameof(IssueTypes))]
    public void IssueComesBackThroughTheLoader(IssueType type, Func<Issue> createIssue,
      Func<DpaProtocolProcessingScope, ProtocolPersistence, IIssueProtocolPersistence> persistence, LoaderFactory loader)
    {
      // The "N" format gives 32 hex digits with no dashes. Each run gets its own folder, so
      // parallel theory cases never share storage.
      var folder = Path.Combine(Path.GetTempPath(), "dpa-protocol-tests-" + Guid.NewGuid().ToString("N"));
      try
      {
        using var definition = new LifetimeDefinition();
        var lifetime = definition.Lifetime;
        var storage = new Storage(new Location(folder), lifetime);
        var activator = new ReflectionSerializersFacade().Activator;
        var solution = activator.Activate<DpaProtocolSolution>();
        var scope = activator.Activate<DpaProtocolProcessingScope>();
        var loaded = new DictionaryEvents<IssueId, Issue>("Loaded");
        // The loader is bound to the dictionary before anything is written. The lookup right after
        // AddIssue shows the dictionary is filled during that call.
        loader(new InternedLoader(solution, scope, lifetime), scope, lifetime).Bind(loaded);
        // Using dynamic reaches ConcretePayload and the concrete occurrences without naming the
        // row's type arguments. It also lets AddIssue bind to the concrete issue at run time.
        var issue = (dynamic)createIssue();

        persistence(scope, new ProtocolPersistence(solution, scope, new StringStorage(storage, new IdGenerator(storage, lifetime)), null, lifetime)).AddIssue(issue);

        // The indexer throws if issue 1 never arrived, which fails the test before the field
        // checks.
        var back = (dynamic)loaded[new IssueId(1)];
        Assert.Equal(type, (IssueType)back.Type);
        Assert.Equal(issue.ConcretePayload, back.ConcretePayload);
        Assert.Equal(issue.MaxConcreteOccurrence.Payload, back.MaxConcreteOccurrence.Payload);
        Assert.Equal(new OccurrenceId(11), (OccurrenceId)back.MaxConcreteOccurrence.Id);
        // The session path and the method name below are strings that go through interning, so
        // these checks cover the string maps too.
        Assert.Equal("/app/App", (string)back.LastConcreteOccurrence.SessionInfo.Path);
        Assert.Equal("Load", (string)back.StackTrace.StackFrames[0].Method.NameParts.Name);
      }
      finally
      {
        // The using declaration inside try ends the lifetime, and with it the storage, before this
        // delete runs.
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
      }
    }
  }
}
