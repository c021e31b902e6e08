/*
 * Mirrors the actual issues into its own dictionary, keeping only issues whose type is enabled in
 * settings, and passes the source's processing state through unchanged. Each change of the
 * enabled-inspection map schedules a rebuild of the filter predicate under an async lifetime. The
 * filtered flow reads that predicate property.
 */
using System;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Presentation;
using DPA.Core.Processing;
using DPA.Core.Util;
using DPA.Core.Util.Tasks;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Tasks;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.Processing.Impl
{
  [UsedImplicitly]
  public class EnabledInspectionsService : IEnabledInspectionsService
  {
    private static readonly ILogger ourLog = Logger.GetLogger<EnabledInspectionsService>();

    [NotNull]
    public IDictionaryEvents<IssueId, Issue> ActualIssues { get; }

    public IAsyncDataProvider<ProcessingState> State { get; }

    public EnabledInspectionsService(
      IActualIssuesService issuesSource,
      IEnableInspectionsSettings enableInspectionsSettings,
      [NotNull] ITaskScheduler bindFilterScheduler,
      Lifetime lifetime)
    {
      // Item errors raised while the dictionary notifies are suppressed.
      ActualIssues = new DictionaryEvents<IssueId, Issue>("EnabledInspectionsService.ActualIssues")
      {
        SuppressItemErrors = true
      };
      State = issuesSource.State;

      var asyncLifetime = new AsyncLifetime(lifetime, "ActualIssuesOverThreshold");

      var filteringPredicate = new Property<Func<Issue, bool>>("ActualIssuesOverThreshold.Predicate", null);

      enableInspectionsSettings.EnabledInspections.AdviseNotNull(lifetime, enabledInspections =>
      {
        // Rebuilds run on the given scheduler under asyncLifetime rather than inline in the
        // settings callback.
        bindFilterScheduler.Schedule(
          asyncLifetime, 
          ct =>
          {
            // Captures this settings snapshot, so each issue is checked against the map in force
            // when the predicate was last rebuilt.
            filteringPredicate.Value = issue => enabledInspections[issue.Type];
            return filteringPredicate.Value;
          }
        );
      });

      // Flows for the component lifetime; issues pass only after the predicate stops being null.
      issuesSource.ActualIssues.FlowIntoFiltered(lifetime, ActualIssues, filteringPredicate, ourLog);
    }
  }
}
