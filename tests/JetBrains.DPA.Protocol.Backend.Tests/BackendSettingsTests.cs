/*
 * Checks that issue thresholds set on the protocol's solution model decide which issues come out
 * of ActualIssuesOverThreshold. The thresholds reach the filter through BackendThresholdSettings
 * and RelevanceThreshold. The filter reads a hand-filled issue dictionary and does its work
 * through a scheduler that runs each task on the calling thread. That is why the filtered
 * dictionary can be checked straight after each add or threshold change, with no waiting.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.Util.Tasks;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Tasks;
using JetBrains.DataFlow;
using JetBrains.DPA.Protocol.Backend.DpaSolutionScope;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Rd.Reflection;

namespace JetBrains.DPA.Protocol.Backend.Tests
{
  public class BackendSettingsTests
  {
    // Job 5: thresholds the IDE side sets on the protocol's solution model change which issues the backend has ready.
    [Fact]
    public void ThresholdsSetFromTheIdeSideChangeWhichIssuesAreReady()
    {
      using var definition = new LifetimeDefinition();
      var solution = new ReflectionSerializersFacade().Activator.Activate<DpaProtocolSolution>();
      // The LOH allocation threshold is 100, so of the two issues added below (100 and 60 bytes)
      // only issue 1 should pass. The assertion at the end shows that a size equal to the
      // threshold counts as over it.
      solution.Thresholds.Value = new[] { new IssueThreshold(IssueType.AllocationLoh, 100) };
      var source = new Source();
      var ready = new ActualIssuesOverThreshold(source, new RelevanceThreshold(new BackendThresholdSettings(solution, definition.Lifetime)),
        new InlineScheduler(), definition.Lifetime);
      source.ActualIssues.Add(new IssueId(1), Issue(1, 100));
      source.ActualIssues.Add(new IssueId(2), Issue(2, 60));

      Assert.Equal(new[] { new IssueId(1) }, ready.ActualIssues.Keys.ToArray());

      // Lowering the threshold to 60 re-filters the issues already in the source. Issue 2 (60
      // bytes) joins issue 1 without being added again.
      solution.Thresholds.Value = new[] { new IssueThreshold(IssueType.AllocationLoh, 60) };
      Assert.Equal(2, ready.ActualIssues.Count);
    }

    /// <summary>
    /// Builds a LOH allocation issue whose one occurrence, carrying the given byte count, serves as
    /// all three occurrences, with an empty stack.
    /// </summary>
    private static Issue Issue(long id, long bytes)
    {
      var occurrence = new Occurrence<AllocationOccurrencePayload>(new OccurrenceId(id), new AllocationOccurrencePayload(bytes),
        new SessionInfo("/app/App", DateTime.UtcNow));
      return new Issue<AllocationIssuePayload, AllocationOccurrencePayload>(new IssueId(id), IssueType.AllocationLoh,
        new AllocationIssuePayload("System.Byte[]"), occurrence, occurrence, occurrence, new StackTrace(Array.Empty<StackFrame>()));
    }

    /// <summary>
    /// Gives the filter its input as a plain issue dictionary that the test adds to by hand. State
    /// is left null.
    /// </summary>
    private class Source : IEnabledInspectionsService
    {
      public IDictionaryEvents<IssueId, Issue> ActualIssues { get; } = new DictionaryEvents<IssueId, Issue>("issues");
      public IAsyncDataProvider<ProcessingState> State => null;
    }

    private class InlineScheduler : ITaskScheduler
    {
      public Task Schedule(AsyncLifetime taskLifetime, Action<CancellationToken> task, string taskName = null) => throw new NotSupportedException();
      /// <summary>
      /// Only this overload runs work: it runs the task at once with a default, never-cancelled
      /// token and returns a completed task. Every other member throws, so any scheduling through
      /// them fails the test.
      /// </summary>
      public Task<T> Schedule<T>(AsyncLifetime taskLifetime, Func<CancellationToken, T> task, string taskName = null) => Task.FromResult(task(default));
      public Task ScheduleWithGlobalLifetime(Action<CancellationToken> task, string taskName) => throw new NotSupportedException();
      public Task<T> ScheduleWithGlobalLifetime<T>(Func<CancellationToken, T> task, string taskName) => throw new NotSupportedException();
      public ITaskSchedulerManager SchedulerManager => throw new NotSupportedException();
    }
  }
}
