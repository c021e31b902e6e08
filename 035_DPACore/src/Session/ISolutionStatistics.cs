/*
 * Records solution-wide usage statistics: cancelled runs, issue visibility and per-IssueType user
 * actions, notifications and processing performance. CreateNewSession hands out the per-session
 * recorder.
 */
using System;
using DPA.Core.Model;
using DPA.Core.Session;
using DPA.Core.ShellComponents;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Parts;
using JetBrains.ReSharper.Resources.Shell;

namespace DPA.Core.Session
{
  /// <summary>
  /// ZoneMarker ties the contract to the listed zones, and DeadlockSafe is the instantiation
  /// requirement declared for its derived components.
  /// </summary>
  [ZoneMarker(typeof(IDpaZone), typeof(PsiFeaturesImplZone))]
  [DerivedComponentsInstantiationRequirement(InstantiationRequirement.DeadlockSafe)]
  public interface ISolutionStatistics
  {
    /// <summary>
    /// Returns a fresh ISessionStatistics for one session.
    /// </summary>
    ISessionStatistics CreateNewSession();

    void DpaRunCancelled(ExecutionType type, DpaCancelReason cancelReason);
    void IssuesShownInStatusBar();
    void UiShownWithIssuesDetected();

    /// <summary>
    /// Most of the action methods take the IssueType the action applied to.
    /// </summary>
    void IssueCallStackOpenedAction(IssueType issueType);
    void IssueActual(IssueType issueType);
    void IssueOverThreshold(IssueType issueType);
    void IssueNotFiltered(IssueType issueType);
    void IssuesSuppressed(IssueType issueType);
    void IssuesNotSuppressed(IssueType issueType);
    void EtwStartedManually();
    void HighlighterAdded();

    void ShowRelatedIssuesAction();
    void MarkAsFixedAction(IssueType issueType);
    void SuppressAction(IssueType issueType);
    void CopySummaryAction(IssueType issueType);
    void NavigateToMethodAction(IssueType issueType);
    /// <summary>
    /// The threshold methods also take the long value that was set.
    /// </summary>
    void SetThresholdFromToolWindow(IssueType issueType, long value);
    void IgnoreByThresholdAction(IssueType issueType, long value);
    void IgnoreByFilterAction(IssueType issueType);
    void NavigateFromStacktraceAction(IssueType issueType);
    void SelectIssueAction(IssueType issueType);
    void ShowIssueHelpAction(IssueType issueType);
    void AutoDisableInspection(IssueType issueType);
    void EnableDisabledInspection(IssueType issueType);

    void IssuesNotificationShown();
    void IssuesFromNotificationOpened();
    void HelpFromNotificationOpened();

    /// <summary>
    /// Takes a total plus one TimeSpan for each phase scoped by IProcessingStatisticsCollector.
    /// </summary>
    void LogProcessingPerformance(TimeSpan total, TimeSpan outdating, TimeSpan ilHash, TimeSpan asyncResolver, 
      TimeSpan loading, TimeSpan cleaning);
  }
}
