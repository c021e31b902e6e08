/*
 * Drives the status bar indicator for dynamic program analysis. While the lifetime lives, the
 * indicator shows the off icon with a "ready" tooltip; when the lifetime ends, the same icon gets
 * a "disabled" tooltip. UpdateIndicator maps the ETW host flag, the processing state and the total
 * issue count through GetStatus to a tooltip, an icon set and a status bar state. It then converts
 * the icons through the icon host and hands them to the presenter with all four per-kind counts.
 */
using System;
using System.Linq;
using DPA.Core.Assembler;
using DPA.Core.Processing;
using DPA.Core.Resources;
using JetBrains.Annotations;
using JetBrains.DPA.Ide.Core.Presentation;
using JetBrains.IDE.UI;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using JetBrains.UI.Icons;
using JetBrains.Util;

namespace JetBrains.DPA.Ide.Core.DpaSolutionScope
{
  [UsedImplicitly]
  public class DpaHost
  {
    private readonly IStatusBarInfoPresenter myStatusBarInfoPresenter;
    private readonly IconHostBase myIconHost;
    public static readonly string DynamicProgramAnalysis = Strings.DynamicProgramAnalysis;

    public DpaHost(Lifetime lifetime, IStatusBarInfoPresenter statusBarInfoPresenter, IconHostBase iconHost)
    {
      myStatusBarInfoPresenter = statusBarInfoPresenter;
      myIconHost = iconHost;

      // The first action runs immediately; the second runs when the lifetime terminates.
      lifetime.Bracket(
        () => SetDisabledIcon(string.Format(Strings.DpaStatus_IsReady_Template, DynamicProgramAnalysis)),
        () => SetDisabledIcon(string.Format(Strings.DpaStatus_IsDisabled_Template, DynamicProgramAnalysis)));
    }

    public void UpdateIndicator(bool etwHostIsRunning, ProcessingState state, int issuesCount, int allocationIssuesCount, int sqlIssuesCount, int aspIssuesCount, double progress)
    {
      var (tooltip, icons, statusBarState) = GetStatus(etwHostIsRunning, state, issuesCount);

      myStatusBarInfoPresenter.SetStatusBar(
        icons.ToList(icon => myIconHost.Transform(icon)),
        tooltip,
        issuesCount,
        allocationIssuesCount,
        sqlIssuesCount,
        aspIssuesCount,
        statusBarState);
    }

    /// <summary>
    /// Example: Ready with the host running and 3 issues gives the found-issues text, the off icon
    /// and Warn; with 0 issues it gives Success instead. With the host stopped, Ready gives the
    /// inactive text and Error whatever the count. Processing always uses the animation frames and
    /// Running, and shows the in-progress text only while the count is 0.
    /// </summary>
    private static (string Text, IconId[] icon, StatusBarState state) GetStatus(bool etwHostIsRunning,
      ProcessingState state, int issuesCount)
    {
      string IssuesFound(int count) =>
        string.Format(
          Strings.DpaStatus_FoundIssues_Template,
          DynamicProgramAnalysis,
          Strings.Choice(Strings.Issue_Plural, count)
        );
      string InProgress() => string.Format(Strings.DpaStatus_InProgress_Template, DynamicProgramAnalysis);

      switch (state)
      {
        case ProcessingState.Processing:
          return (issuesCount > 0 ? IssuesFound(issuesCount) : InProgress(),
            DpaIndicatorRoundImages.ourProgressAnimationImages, StatusBarState.Running);
        case ProcessingState.Ready:
          if (!etwHostIsRunning)
          {
            return (
              string.Format(Strings.DpaStatus_Inactive_Template, DynamicProgramAnalysis),
              new[] {DpaIndicatorRoundImages.ourOffImage},
              StatusBarState.Error);
          }
          return (IssuesFound(issuesCount), new[] {DpaIndicatorRoundImages.ourOffImage},
            issuesCount > 0 ? StatusBarState.Warn : StatusBarState.Success);
        default:
          // Any state other than Processing or Ready throws.
          throw new ArgumentOutOfRangeException(nameof(state), state, null);
      }
    }

    public static string IsNotActiveText() =>
      string.Format(Strings.DpaStatus_InactiveEtw_Template, DynamicProgramAnalysis);

    private void SetDisabledIcon(string tooltip)
    {
      var icon = GetDisabledIcon().ToList(i => myIconHost.Transform(i));
      // The disabled display resets every count to zero and uses the Default state.
      myStatusBarInfoPresenter.SetStatusBar(icon, tooltip, 0, 0, 0, 0, StatusBarState.Default);
    }

    private static IconId[] GetDisabledIcon() => new[] {DpaIndicatorRoundImages.ourOffImage};
  }
}
