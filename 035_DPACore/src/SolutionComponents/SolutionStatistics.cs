/*
 * Records solution-wide DPA usage statistics by forwarding user actions and issue events to the
 * usage collector. Several events are deduplicated for the lifetime of this component. Status-bar
 * display, UI shown with issues, and highlighter added are reported once. Issue actual, over
 * threshold, not filtered, suppressed and not suppressed are reported once per issue type. All
 * other actions and the performance timings are forwarded on every call. Per-session statistics
 * come from CreateNewSession, which hands the collector's next id to a new SessionStatistics.
 */
using System;
using DPA.Core.Assembler;
using DPA.Core.Model;
using DPA.Core.Session;
using DPA.Core.ShellComponents;
using JetBrains.Annotations;
using JetBrains.ProjectModel;

namespace DPA.Core.SolutionComponents;

[SolutionComponent(InstantiationEx.LegacyDefault)]
public class SolutionStatistics : ISolutionStatistics
{
  /// <summary>
  /// The wrappers are created once per component instance, so their "once" spans the whole solution
  /// rather than a single session.
  /// </summary>
  public SolutionStatistics(IDpaUsagesCollector collector)
  {
    myCollector = collector;
    myIssuesNotSuppressed = new UsageCollectorCallOnceWithIssueType(myCollector.IssuesNotSuppressed);
    myIssuesSuppressed = new UsageCollectorCallOnceWithIssueType(myCollector.IssuesSuppressed);
    myIssuesShownInStatusBar = new UsageCollectorCallOnce(myCollector.IssuesShownInStatusBar);
    myUiShownWithIssuesDetected = new UsageCollectorCallOnce(myCollector.UiShownWithIssuesDetected);
    myHighlighterAdded = new UsageCollectorCallOnce(myCollector.HighlighterAdded);
    myIssueActual = new UsageCollectorCallOnceWithIssueType(myCollector.IssueActual);
    myIssueOverThreshold = new UsageCollectorCallOnceWithIssueType(myCollector.IssueOverThreshold);
    myIssueNotFiltered = new UsageCollectorCallOnceWithIssueType(myCollector.IssueNotFiltered);
  }

  /// <summary>
  /// Unlike MonitoringSolutionStatistics, the id comes from the collector instead of a local
  /// counter.
  /// </summary>
  public ISessionStatistics CreateNewSession()
  {
    var newSessionId = myCollector.GetNewSessionId();
    return new SessionStatistics(myCollector, newSessionId);
  }

  public void DpaRunCancelled(ExecutionType type, DpaCancelReason cancelReason) => myCollector.DpaRunCancelled(type, cancelReason);


  /// <summary>
  /// Each of these five issue events reaches the collector only for the first call with a given
  /// issue type.
  /// </summary>
  public void IssueActual(IssueType issueType) => myIssueActual.Log(issueType);

  public void IssueOverThreshold(IssueType issueType) => myIssueOverThreshold.Log(issueType);

  public void IssueNotFiltered(IssueType issueType) => myIssueNotFiltered.Log(issueType);

  public void IssuesSuppressed(IssueType issueType) => myIssuesSuppressed.Log(issueType);

  public void IssuesNotSuppressed(IssueType issueType) => myIssuesNotSuppressed.Log(issueType);

  public void IssuesShownInStatusBar() => myIssuesShownInStatusBar.Log();

  public void UiShownWithIssuesDetected() => myUiShownWithIssuesDetected.Log();

  /// <summary>
  /// User actions like this one carry no deduplication and are counted every time they occur.
  /// </summary>
  public void IssueCallStackOpenedAction(IssueType issueType) => myCollector.IssueCallStackOpenedAction(issueType);

  public void EtwStartedManually() => myCollector.EtwStartedManually();

  public void HighlighterAdded() => myHighlighterAdded.Log();
  public void ShowRelatedIssuesAction() => myCollector.ShowRelatedIssuesAction();

  public void MarkAsFixedAction(IssueType issueType) => myCollector.MarkAsFixedAction(issueType);

  public void SuppressAction(IssueType issueType) => myCollector.SuppressAction(issueType);

  public void CopySummaryAction(IssueType issueType) => myCollector.CopySummaryAction(issueType);

  public void NavigateToMethodAction(IssueType issueType) => myCollector.NavigateToMethodAction(issueType);

  public void SetThresholdFromToolWindow(IssueType issueType, long value) => myCollector.SetThresholdFromToolWindow(issueType, value);

  public void IgnoreByThresholdAction(IssueType issueType, long value) => myCollector.IgnoreByThresholdAction(issueType, value);

  public void IgnoreByFilterAction(IssueType issueType) => myCollector.IgnoreByFilterAction(issueType);

  public void NavigateFromStacktraceAction(IssueType issueType) => myCollector.NavigateFromStacktraceAction(issueType);

  public void SelectIssueAction(IssueType issueType) => myCollector.SelectIssueAction(issueType);

  public void ShowIssueHelpAction(IssueType issueType) => myCollector.ShowIssueHelpAction(issueType);

  public void AutoDisableInspection(IssueType issueType) => myCollector.AutoDisableInspection(issueType);

  public void EnableDisabledInspection(IssueType issueType) => myCollector.EnableDisabledInspection(issueType);

  public void IssuesNotificationShown() => myCollector.IssuesNotificationShown();

  public void IssuesFromNotificationOpened() => myCollector.IssuesFromNotificationOpened();

  public void HelpFromNotificationOpened() => myCollector.HelpFromNotificationOpened();

  /// <summary>
  /// Passes the six processing-phase durations through unchanged.
  /// </summary>
  public void LogProcessingPerformance(TimeSpan total, TimeSpan outdating, TimeSpan ilHash, TimeSpan asyncResolver, TimeSpan loading, TimeSpan cleaning) => myCollector.LogProcessingPerformance(total, outdating, ilHash, asyncResolver, loading, cleaning);


  private readonly IDpaUsagesCollector myCollector;
  private readonly UsageCollectorCallOnceWithIssueType myIssuesNotSuppressed;
  private readonly UsageCollectorCallOnceWithIssueType myIssuesSuppressed;
  private readonly UsageCollectorCallOnce myIssuesShownInStatusBar;
  private readonly UsageCollectorCallOnce myUiShownWithIssuesDetected;
  private readonly UsageCollectorCallOnce myHighlighterAdded;
  private readonly UsageCollectorCallOnceWithIssueType myIssueActual;
  private readonly UsageCollectorCallOnceWithIssueType myIssueOverThreshold;
  private readonly UsageCollectorCallOnceWithIssueType myIssueNotFiltered;

  /// <summary>
  /// Clears its delegate after a successful first call, so later calls do nothing. If the delegate
  /// throws, the delegate stays in place and the next call tries again.
  /// </summary>
  private class UsageCollectorCallOnce
  {
    private Action myAction;

    public UsageCollectorCallOnce(Action action) => myAction = action;

    public void Log()
    {
      if (myAction == null)
      {
        return;
      }

      myAction();
      myAction = null;
    }
  }
  /// <summary>
  /// Flags each issue type after its first successful report. A throwing delegate leaves the flag
  /// unset.
  /// </summary>
  private class UsageCollectorCallOnceWithIssueType
  {
    private Action<IssueType> action;
    private readonly IssueTypeVector<bool> myReportedIssueTypes;

    public UsageCollectorCallOnceWithIssueType(Action<IssueType> action) {
      this.action = action;
      myReportedIssueTypes = new IssueTypeVector<bool>();
    }

    public void Log(IssueType issueType)
    {
      if (myReportedIssueTypes[issueType])
      {
        return;
      }

      action(issueType);
      myReportedIssueTypes[issueType] = true;
    }
  }
}
