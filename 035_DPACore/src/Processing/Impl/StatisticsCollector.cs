/*
 * Feeds solution statistics from three live issue collections: actual issues, actual issues over
 * threshold, and issues that pass the filter. Nothing is counted until StartCollecting subscribes
 * to their additions. After that, each added issue's type is passed to the matching statistics
 * counter, and the subscriptions end with the lifetime given to the constructor.
 */
using JetBrains.Lifetimes;
using JetBrains.Annotations;
using JetBrains.DataFlow;
using DPA.Core.Session;

namespace DPA.Core.Processing.Impl
{
  // do not remove, used in Component model
  [UsedImplicitly]
  public class StatisticsCollector
  {
    /// <summary>
    /// Bounds the subscriptions made in StartCollecting; the constructor itself subscribes to
    /// nothing.
    /// </summary>
    private readonly Lifetime myLifetime;

    [NotNull]
    private readonly ISolutionStatistics myStatistics;

    [NotNull]
    private readonly IActualIssuesService myActualIssuesService;

    [NotNull]
    private readonly IActualIssuesOverThreshold myActualIssuesOverThreshold;

    [NotNull]
    private readonly IIssuesFilterService myIssuesFilterService;

    public StatisticsCollector([NotNull] ISolutionStatistics statistics, [NotNull] IActualIssuesService actualIssuesService,
      [NotNull] IActualIssuesOverThreshold actualIssuesOverThreshold, [NotNull] IIssuesFilterService issuesFilterService, 
      Lifetime lifetime)
    {
      myLifetime = lifetime;
      myStatistics = statistics ?? throw new System.ArgumentNullException(nameof(statistics));
      myActualIssuesService = actualIssuesService ?? throw new System.ArgumentNullException(nameof(actualIssuesService));
      myActualIssuesOverThreshold = actualIssuesOverThreshold ?? throw new System.ArgumentNullException(nameof(actualIssuesOverThreshold));
      myIssuesFilterService = issuesFilterService ?? throw new System.ArgumentNullException(nameof(issuesFilterService));
    }

    /// <summary>
    /// Only additions are observed, so removed issues never lower the counts. Each call adds
    /// another set of subscriptions, so calling it twice reports each addition twice.
    /// </summary>
    public void StartCollecting()
    {
      myActualIssuesService.ActualIssues.AddRemove.Advise_Add(myLifetime, IssueActual);
      myActualIssuesOverThreshold.ActualIssues.AddRemove.Advise_Add(myLifetime, IssueActualOverThreshold);
      myIssuesFilterService.ActualIssues.AddRemove.Advise_Add(myLifetime, IssueNotFiltered);
    }

    /// <summary>
    /// Value.Value is the Issue from the added key-value pair; only its Type reaches the
    /// statistics.
    /// </summary>
    private void IssueNotFiltered(JetBrains.DataFlow.AddRemoveEventArgs<System.Collections.Generic.KeyValuePair<Model.Id.IssueId, Model.Issue>> addRemove) =>
      myStatistics.IssueNotFiltered(addRemove.Value.Value.Type);

    private void IssueActualOverThreshold(JetBrains.DataFlow.AddRemoveEventArgs<System.Collections.Generic.KeyValuePair<Model.Id.IssueId, Model.Issue>> addRemove) =>
      myStatistics.IssueOverThreshold(addRemove.Value.Value.Type);

    private void IssueActual(JetBrains.DataFlow.AddRemoveEventArgs<System.Collections.Generic.KeyValuePair<Model.Id.IssueId, Model.Issue>> addRemove) =>
      myStatistics.IssueActual(addRemove.Value.Value.Type);
  }
}
