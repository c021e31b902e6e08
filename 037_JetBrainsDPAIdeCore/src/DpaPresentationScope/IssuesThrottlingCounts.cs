/*
 * Keeps running counts of active issues, in total and per issue type, and publishes them through
 * data providers. Add and remove events from the codebase filter's active issues change private
 * counts at once, and a one-second grouping event later copies them into the published providers.
 * When the total crosses between zero and nonzero, the pending flush is cancelled and values are
 * published immediately. Reaching the Ready processing state also fires the flush. Allocation, SQL
 * and ASP counts are sums of their types' published counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Processing;
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.DPA.Ide.Core.DpaPresentationScope
{
  /// <summary>
  /// Interplugin service class.
  /// </summary>
  [UsedImplicitly]
  public class IssuesThrottlingCounts
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<IssuesThrottlingCounts>();

    private readonly Dictionary<IssueType, Counter> myIssuesCountByType;

    public IssuesThrottlingCounts(ICodebaseFilterService codebaseFilterService, IShellLocks shellLocks, Lifetime lifetime)
    {
      // Holds one counter per IssueType value, so any issue's type finds an entry.
      myIssuesCountByType = EnumEx.GetValues<IssueType>().ToDictionary(issueType => issueType, _ => new Counter());
      var currentTotalCount = 0;
      var totalCountController = DataProviders.Create<int>(currentTotalCount);
      // previousCount keeps the total from before the latest event so that zero crossings can be
      // detected.
      var previousCount = currentTotalCount;
      // When it fires, copies the running total and every per-type running count into the
      // published providers.
      var groupingEvent = shellLocks.CreateGroupingEvent(lifetime, "FastCountController", TimeSpan.FromSeconds(1), () =>
      {
        totalCountController.Value = currentTotalCount;
        foreach (var counter in myIssuesCountByType)
          counter.Value.Flush();
      });

      var activeIssues = codebaseFilterService.ActiveIssues;
      activeIssues.AddRemove.Advise(lifetime, addRemoveEventArgs =>
      {
        switch (addRemoveEventArgs.Action)
        {
          case AddRemove.Add:
            currentTotalCount++;
            myIssuesCountByType[addRemoveEventArgs.Value.Value.Type].Increment();
            break;
          case AddRemove.Remove:
            currentTotalCount--;
            myIssuesCountByType[addRemoveEventArgs.Value.Value.Type].Decrement();
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }

        // Example: going from 3 to 4 issues keeps both sides true, so only a grouped flush is
        // requested. Going from 0 to 1 or from 1 to 0 makes the sides differ, so changes are
        // published without waiting.
        if (previousCount > 0 == currentTotalCount > 0)
          groupingEvent.FireIncomingDontProlongate();
        else
        {
          groupingEvent.CancelIncoming();
          totalCountController.Value = currentTotalCount;
          foreach (var counter in myIssuesCountByType)
            counter.Value.Flush();
        }
        previousCount = currentTotalCount;
      });

      // Once processing reports Ready, on the main thread and after a 200 ms deferral, the pending
      // flush is fired so the published counts catch up.
      codebaseFilterService.State.Filter(processingState => processingState == ProcessingState.Ready)
        .SwitchToMainThread(false)
        .DeferUpdate(TimeSpan.FromMilliseconds(200))
        .Subscribe(lifetime, processingState =>
        {
          shellLocks.AssertMainThread();
          groupingEvent.FireIncomingDontProlongate();
          ourLogger.Verbose("Total count: {0}, local: {1}", totalCountController.Value, currentTotalCount);
        });

      TotalIssuesCount = totalCountController;
      AllocationIssuesCount = CreateCounter(IssueTypeEx.AllocationIssues);
      SqlIssuesCount = CreateCounter(IssueTypeEx.SqlIssues);
      AspIssuesCount = CreateCounter(IssueTypeEx.AspIssues);

      // Sums the published counts of the given types into one provider.
      IDataProvider<int> CreateCounter(IssueType[] issueTypes)
      {
        var combine = issueTypes.Select(issueType => myIssuesCountByType[issueType].DataProvider).ToArray()
          .Combine(counts => counts.Sum());
        return combine;
      }
    }

    /// <summary>
    /// Separates the running value, changed by Increment and Decrement, from the published value,
    /// which changes only on Flush.
    /// </summary>
    private class Counter
    {
      private readonly IDataController<int> myController = 0.AsDataController();
      private int myCurrentValue;

      public void Flush()
      {
        myController.Value = myCurrentValue;
      }

      public void Increment()
      {
        myCurrentValue++;
      }

      public void Decrement()
      {
        myCurrentValue--;
      }

      public IDataProvider<int> DataProvider => myController;
    }

    public IDataProvider<int> IssuesCountByType(IssueType issueType) => myIssuesCountByType[issueType].DataProvider;
    public IDataProvider<int> TotalIssuesCount { get; }
    public IDataProvider<int> SqlIssuesCount { get; }
    public IDataProvider<int> AllocationIssuesCount { get; }
    public IDataProvider<int> AspIssuesCount { get; }
  }
}
