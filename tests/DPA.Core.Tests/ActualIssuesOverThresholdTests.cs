/*
 * Builds ActualIssuesOverThreshold over a fake issue source and a fake per-type threshold setting,
 * with an inline scheduler so its work finishes before each assert. Issues are added to the
 * source's dictionary after construction. The test then checks which issues pass at one threshold,
 * and again after the threshold property gets a new value, with no other call in between.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Presentation;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.Util.Tasks;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Tasks;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace DPA.Core.Tests
{
  public class ActualIssuesOverThresholdTests
  {
    [Fact]
    public void IssuesAtOrOverTheThresholdOfTheirTypePassAndLoweringItShowsMore()
    {
      using var definition = new LifetimeDefinition();
      var thresholds = new ThresholdSetting();
      // An LOH allocation threshold of 100 bytes: issue 1 with 100 bytes is exactly at it and
      // passes, while issue 2 with 60 bytes is under it.
      thresholds.Value.Value = new Dictionary<IssueType, long> { [IssueType.AllocationLoh] = 100 };
      var source = new Source();
      var overThreshold = new ActualIssuesOverThreshold(source, thresholds, new InlineScheduler(), definition.Lifetime);
      source.ActualIssues.Add(new IssueId(1), Issue(1, 100));
      source.ActualIssues.Add(new IssueId(2), Issue(2, 60));

      Assert.Equal(new[] { new IssueId(1) }, overThreshold.ActualIssues.Keys.ToArray());

      // Assigning a new dictionary fires the property's change. At 60, issue 2 with 60 bytes now
      // passes too.
      thresholds.Value.Value = new Dictionary<IssueType, long> { [IssueType.AllocationLoh] = 60 };
      // Ordering by text makes the check independent of the order in which the filtered keys come
      // out.
      Assert.Equal(new[] { new IssueId(1), new IssueId(2) }, overThreshold.ActualIssues.Keys.OrderBy(id => id.ToString()).ToArray());
    }

    /// <summary>
    /// One LOH allocation issue whose issue and occurrence ids are both the given id. Its single
    /// occurrence, with the byte count, is passed for all three occurrence arguments, and its stack
    /// trace is empty.
    /// </summary>
    private static Issue Issue(long id, long bytes)
    {
      var occurrence = new Occurrence<AllocationOccurrencePayload>(new OccurrenceId(id), new AllocationOccurrencePayload(bytes),
        new SessionInfo("/app/App", DateTime.UtcNow));
      return new Issue<AllocationIssuePayload, AllocationOccurrencePayload>(new IssueId(id), IssueType.AllocationLoh,
        new AllocationIssuePayload("System.Byte[]"), occurrence, occurrence, occurrence, new StackTrace(Array.Empty<StackFrame>()));
    }

    private class ThresholdSetting : IPresentingRelevanceThreshold
    {
      /// <summary>
      /// The writable property the test sets. Thresholds hands the same property out read-only.
      /// </summary>
      public readonly ViewableProperty<IReadOnlyDictionary<IssueType, long>> Value = new();
      public IReadonlyProperty<IReadOnlyDictionary<IssueType, long>> Thresholds => Value;
    }

    private class Source : IEnabledInspectionsService
    {
      public IDictionaryEvents<IssueId, Issue> ActualIssues { get; } = new DictionaryEvents<IssueId, Issue>("issues");
      /// <summary>
      /// No processing state is given to the code under test.
      /// </summary>
      public IAsyncDataProvider<ProcessingState> State => null;
    }

    /// <summary>
    /// Only the generic Schedule runs: synchronously, on the caller's thread, with a default token,
    /// returning a completed task. Every other member throws, so any use of them fails the test.
    /// </summary>
    internal class InlineScheduler : ITaskScheduler
    {
      public Task Schedule(AsyncLifetime taskLifetime, Action<CancellationToken> task, string taskName = null) => throw new NotSupportedException();
      public Task<T> Schedule<T>(AsyncLifetime taskLifetime, Func<CancellationToken, T> task, string taskName = null) => Task.FromResult(task(default));
      public Task ScheduleWithGlobalLifetime(Action<CancellationToken> task, string taskName) => throw new NotSupportedException();
      public Task<T> ScheduleWithGlobalLifetime<T>(Func<CancellationToken, T> task, string taskName) => throw new NotSupportedException();
      public ITaskSchedulerManager SchedulerManager => throw new NotSupportedException();
    }
  }
}
