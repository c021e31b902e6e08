/*
 * Groups solution-level services: threshold settings, threshold settings per IssueType, a
 * notifications publisher, a completion source and a settable stacktrace presenter.
 */
using DPA.Core.Model;
using DPA.Core.Presentation;
using DPA.Core.Processing;
using DPA.Core.Util;
using JetBrains.Annotations;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Parts;
using JetBrains.Diagnostics;
using JetBrains.DPA.Ide.Core.FrontendControllerScope;
using JetBrains.Rider.Model;

namespace DPA.Core.SolutionComponents
{
  public interface ISolutionScopeComponent
  {
    /// <summary>
    /// Marked CanBeNull, like the three members below, so callers must null-check before use.
    /// </summary>
    [CanBeNull]
    IThresholdSettings ThresholdSettings { get; }

    [CanBeNull]
    IIssueThresholdSettings GetIssueThresholdSettings(IssueType issueType);

    [CanBeNull]
    INotificationsPublisher NotificationsPublisher { get; }

    [CanBeNull]
    ICompletionSource CompletionSource { get; }

    /// <summary>
    /// The only settable member, and the only one not marked CanBeNull.
    /// </summary>
    IStacktracePresenter StacktracePresenter { get; set; }
  }
}
