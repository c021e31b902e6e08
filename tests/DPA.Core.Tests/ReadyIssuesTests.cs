/*
 * Tests the ready-issues provider and the issue merger. The provider takes issues from an
 * over-threshold source through the filter service, and it reports Ready only once its
 * initialization provider does. The merger keeps one report per issue id, the one from the highest
 * session id. It moves issues into and out of an archive as sessions finish, newer reports arrive
 * and issues are outdated. In-memory implementations of the interfaces they use let the tests
 * drive and observe these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.Processing.Impl.ActualIssuesService;
using DPA.Core.Session;
using DPA.Core.SolutionComponents;
using DPA.Core.Storage;
using DPA.Core.Storage.Dal;
using DPA.Core.Util.Tasks;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Tasks;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace DPA.Core.Tests
{
  public class ReadyIssuesTests
  {
    [Fact]
    public void ReadyIssuesAreTheIssuesOverThresholdThatPassTheFilterOnceNoSessionRuns()
    {
      using var definition = new LifetimeDefinition();
      var lifetime = definition.Lifetime;
      var source = new OverThreshold();
      var filter = new ViewableProperty<FilterState>(new FilterState(new List<IssueFilter>(), new List<IssueFilter>()));
      var sessions = new ActiveSessions();
      var initialization = DataProviders.CreateAsync(ProcessingState.Processing);
      // Both schedulers are the InlineScheduler from ActualIssuesOverThresholdTests. The
      // assertions right after each change rely on the change taking effect before the next line
      // runs.
      var ready = new ReadyIssuesProvider(new ActualIssuesOverThresholdTests.InlineScheduler(), null,
        new IssuesFilterService(source, new Filter(filter), new ActualIssuesOverThresholdTests.InlineScheduler(), lifetime), sessions, initialization, lifetime);
      source.ActualIssues.Add(new IssueId(1), Issue(1, "LoadOrders"));
      source.ActualIssues.Add(new IssueId(2), Issue(2, "ReadReport"));
      var state = ProcessingState.Processing;
      ready.State.Subscribe(lifetime, value => state = value);

      Assert.Equal(2, ready.ActualIssues.Count);
      Assert.Equal(ProcessingState.Processing, state);
      // The source already reports Ready and no session is active, so only the initialization
      // provider holds the state at Processing until this line.
      initialization.Value = ProcessingState.Ready;
      Assert.Equal(ProcessingState.Ready, state);

      // The second list excludes: its method pattern Read* drops issue 2, ReadReport, and leaves
      // issue 1, LoadOrders.
      filter.Value = new FilterState(new List<IssueFilter>(), new List<IssueFilter> { new IssueFilter("*", "*", "*", "Read*") });
      Assert.Equal(new[] { new IssueId(1) }, ready.ActualIssues.Keys.ToArray());
      // Only issues with a user frame in App.dll stay.
      filter.Value = new FilterState(new List<IssueFilter> { new IssueFilter("*", "Lib.dll", "*", "*") }, new List<IssueFilter>());
      // Each issue's only frame lies in App.dll, so an include list naming just Lib.dll leaves
      // none.
      Assert.Empty(ready.ActualIssues);
    }

    [Fact]
    public void TheMergerKeepsAnIssueFromItsLatestSessionOnly()
    {
      using var definition = new LifetimeDefinition();
      var archive = new Archive();
      var merger = new Merger(definition.Lifetime, archive, new Issues());
      merger.AddIssue(SessionIssue(2, 300));
      merger.AddIssue(SessionIssue(3, 500));
      merger.AddIssue(SessionIssue(1, 900));

      // Session 1 arrives last with the largest allocation. Still, the report from session 3, the
      // highest session id, is the one kept, so its 500 bytes show.
      Assert.Equal(500, merger.ActualIssues[new IssueId(7)].LastOccurrence.Metric);
      // Finishing the session that supplied the kept report hands issue 7 to the archive.
      merger.OnSessionFinished(new FinishedSession(new SessionId(3)));
      Assert.Equal(new[] { new IssueId(7) }, archive.Archived);
      // Outdating drops the issue from the actual issues and has the archive remove it as well.
      merger.OutdateIssue(new IssueId(7));
      Assert.Empty(merger.ActualIssues);
      Assert.Equal(new[] { new IssueId(7) }, archive.Removed);
    }

    [Fact]
    public void AnArchivedIssueThatANewerSessionReportsLeavesTheArchiveOnce()
    {
      using var definition = new LifetimeDefinition();
      var archive = new Archive();
      var merger = new Merger(definition.Lifetime, archive, new Issues());
      merger.AddIssue(SessionIssue(3, 500));
      merger.OnSessionFinished(new FinishedSession(new SessionId(3)));
      // A report from a newer session than the archived one takes the issue back out of the
      // archive.
      merger.AddIssue(SessionIssue(4, 600));
      Assert.Equal(new[] { new IssueId(7) }, archive.Removed);

      // Outdating afterwards doesn't remove it from the archive a second time, so Removed still
      // holds one entry.
      merger.OutdateIssue(new IssueId(7));
      Assert.Empty(merger.ActualIssues);
      Assert.Equal(new[] { new IssueId(7) }, archive.Removed);
    }

    /// <summary>
    /// Builds a LOH allocation issue of 2,000,000 bytes whose single stack frame is the given
    /// method of App.Shop in App.dll. These are the module and method names the filter patterns
    /// match against.
    /// </summary>
    private static Issue Issue(long id, string method)
    {
      var occurrence = new Occurrence<AllocationOccurrencePayload>(new OccurrenceId(id), new AllocationOccurrencePayload(2_000_000),
        new SessionInfo("/app/App", DateTime.UtcNow));
      var frame = new StackFrame(StackFrameId.Empty, new Method(new Module("App.dll"), new MethodNameParts("App.Shop", method, "")),
        new DPA.Core.Model.SequencePoint(SequencePointId.Empty, Array.Empty<DocumentPosition>(), null), 0);
      return new Issue<AllocationIssuePayload, AllocationOccurrencePayload>(new IssueId(id), IssueType.AllocationLoh,
        new AllocationIssuePayload("System.Byte[]"), occurrence, occurrence, occurrence, new StackTrace(new[] { frame }));
    }

    /// <summary>
    /// Every report has issue id 7. The session number doubles as the occurrence id, and the byte
    /// count becomes the occurrence metric the tests read back.
    /// </summary>
    private static SessionIssue SessionIssue(long session, long bytes)
    {
      var occurrence = new Occurrence<AllocationOccurrencePayload>(new OccurrenceId(session), new AllocationOccurrencePayload(bytes),
        new SessionInfo(new SessionId(session), "App", "/app/App", DateTime.UtcNow));
      return new SessionIssue<AllocationIssuePayload, AllocationOccurrencePayload>(new SessionId(session), new IssueId(7),
        IssueType.AllocationLoh, new StackTrace(Array.Empty<StackFrame>()), new AllocationIssuePayload("System.Byte[]"),
        occurrence, occurrence, occurrence);
    }

    /// <summary>
    /// The test fills ActualIssues directly. State is already Ready, so the source never holds the
    /// provider back.
    /// </summary>
    private class OverThreshold : IActualIssuesOverThreshold
    {
      public IDictionaryEvents<IssueId, Issue> ActualIssues { get; } = new DictionaryEvents<IssueId, Issue>("issues");
      public IAsyncDataProvider<ProcessingState> State { get; } = DataProviders.CreateAsync(ProcessingState.Ready);
    }

    private class Filter : IFilterSettings
    {
      public Filter(IReadonlyProperty<FilterState> state) => FilterState = state;
      public IReadonlyProperty<FilterState> FilterState { get; }
    }

    private class Archive : IIssuesArchive
    {
      public readonly List<IssueId> Archived = new();
      public readonly List<IssueId> Removed = new();
      public JetBrains.DataFlow.ISignal<IssueId> OnIssueOutdated { get; } = new JetBrains.DataFlow.Signal<IssueId>("outdated");
      public void AddIssue(SessionIssue matchedIssue, ISession session) => Archived.Add(matchedIssue.IssueId);
      public void RemoveIssue(IssueId issueId) => Removed.Add(issueId);
      public IEnumerable<KeyValuePair<IssueId, IssueType>> EnumerateArchive(CancellationToken cancellationToken) => throw new NotSupportedException();
    }

    /// <summary>
    /// Only UpdateIssueOccurrence and LogStatistics do nothing. Every other member throws, so a
    /// call to any of them fails the test.
    /// </summary>
    private class Issues : IIssueStorage
    {
      public void CreateIssue(IssueId issuedId, DalIssue dalIssue) => throw new NotSupportedException();
      public void UpdateIssueOccurrence(IssueId issueId, OccurrenceId lastOccurrenceId, OccurrenceId maxOccurrenceId,
        OccurrenceId lastOccurrenceOverThreshold, StackTraceId stacktraceId) { }
      public void RemoveIssue(IssueId issueId) => throw new NotSupportedException();
      public DalIssue GetIssue(IssueId issue) => throw new NotSupportedException();
      public void LogStatistics() { }
    }

    /// <summary>
    /// A session known only by its id: every other property is null, and its finished event ignores
    /// handlers.
    /// </summary>
    private class FinishedSession : ISession
    {
      public FinishedSession(SessionId id) => Id = id;
      public ISessionModules Modules => null;
      public JetBrains.Collections.Viewable.ISignal<Suspicion> OnSuspicion => null;
      public DPA.Core.Session.Metadata.ISessionMetadata Metadata => null;
      public event Action EvSessionFinished { add { } remove { } }
      public SessionId Id { get; }
      public SessionInfo Info => null;
    }
  }
}
