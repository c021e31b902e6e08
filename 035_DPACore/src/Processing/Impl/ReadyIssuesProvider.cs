/*
 * Publishes the filtered issues and a combined processing state, and lets callers outdate an issue
 * in the background. The state is combined from four sources: whether any session exists, whether
 * any subscription is active, the initialization state, and the processing state of the filter
 * service. Additions and removals in the issue dictionary are logged at verbose level for the
 * component lifetime.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Util.Tasks;
using JetBrains.Annotations;
using JetBrains.Common.Util;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Tasks;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util;
using static JetBrains.Common.Util.DataPipes.CombineEx;
using static JetBrains.Common.Util.DataPipes.ConvertersEx;
using static JetBrains.Common.Util.DataPipes.SwitchEx;
using static JetBrains.Common.Util.DataPipes.TransformEx;
using JetBrains.Util.Logging;
using DPA.Core.Session;

namespace DPA.Core.Processing.Impl
{
  [UsedImplicitly]
  public class ReadyIssuesProvider : IReadyIssuesProvider
  {
    private static readonly ILogger ourLogger = Logger.GetLogger("ReadyIssuesProvider");

    private readonly IActualIssuesService myActualIssuesService;
    private readonly AsyncLifetime myAsyncLifetime;
    private readonly ITaskScheduler myTaskScheduler;
    
    public ReadyIssuesProvider(
      ITaskScheduler taskScheduler,
      IActualIssuesService actualIssuesService,
      IIssuesFilterService issuesFilterService,
      IActiveSessionsFacade events,
      IAsyncDataController<ProcessingState> initializationState,
      Lifetime lifetime)
    {
      // Bound to the component lifetime; OutdateIssue schedules its work on it.
      myAsyncLifetime = new AsyncLifetime(lifetime, "ReadyIssuesProvider");
      myTaskScheduler = taskScheduler;
      myActualIssuesService = actualIssuesService;

      ActualIssues = issuesFilterService.ActualIssues;
      State = BuildFullState(lifetime, events, issuesFilterService.State, initializationState);

      ActualIssues.AddRemove.Advise(lifetime, args =>
      {
        if (args.IsAdding)
          ourLogger.Verbose($"Add: {args.Value.Key}");
        else
          ourLogger.Verbose($"Remove: {args.Value.Key}");
      });
    }

    private static IAsyncDataProvider<ProcessingState> BuildFullState(Lifetime lifetime, IActiveSessionsFacade events,
      IAsyncDataProvider<ProcessingState> processingStateProvider, IAsyncDataController<ProcessingState> initializationStateProvider)
    {
      // Session count and active subscription count are reduced to booleans so that only crossing
      // zero matters to the combined state.
      var hasSessions = events.Sessions.CreateCount(lifetime).ToAsyncDataProvider()
        .Transform(sessionsCount => sessionsCount > 0);
      var hasSubscriptions = events.ActiveSubscriptionsCount.ToAsyncDataProvider(lifetime)
        .Transform(activeSubscriptionsCount => activeSubscriptionsCount > 0);

      // Priority order: any session or active subscription gives Processing, then an Idle
      // processing state gives Processing, and only otherwise is the initialization state
      // returned. Example: no sessions, no subscriptions and processing Idle give Processing,
      // while any other processing value gives the initialization state.
      return Combine(hasSessions, hasSubscriptions.Switch(), initializationStateProvider.Switch(), processingStateProvider.Switch(),
        (hasSessions, hasSubscriptions, initializationState, processingState) =>
        {
          ourLogger.Verbose($"ProcessingState.Combine hasSessions: {hasSessions}, hasSubscriptions: {hasSubscriptions}, processingState: {processingState}, initializationState: {initializationState}");
          if (hasSessions)
            return ProcessingState.Processing;

          if (hasSubscriptions)
            return ProcessingState.Processing;

          // For case when last process was removed by timeout
          if (processingState == ProcessingState.Idle)
            return ProcessingState.Processing;

          return initializationState;
        });
    }

    public IDictionaryEvents<IssueId, Issue> ActualIssues { get; }
    public IAsyncDataProvider<ProcessingState> State { get; }

    public void OutdateIssue(IssueId issueId)
    {
      // The call only schedules the work and returns at once. The outdate runs on the scheduler
      // under the async lifetime.
      myTaskScheduler.Schedule(myAsyncLifetime, cancellationToken => myActualIssuesService.Outdate(issueId));
    }
  }
}
