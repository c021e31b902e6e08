/*
 * Solution-wide holder for settings and services that are assigned from outside. It keeps
 * threshold settings per issue type in a dictionary, alongside plain settable properties.
 */
#nullable enable
using System.Collections.Generic;
using DPA.Core.Model;
using DPA.Core.Presentation;
using DPA.Core.Processing;
using JetBrains.Application.Parts;
using JetBrains.DPA.Ide.Core.FrontendControllerScope;
using JetBrains.ProjectModel;

namespace DPA.Core.SolutionComponents
{
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  public class SolutionScopeComponent : ISolutionScopeComponent
  {
    private readonly Dictionary<IssueType, IIssueThresholdSettings> myIssueThresholdSettings = new();

    public IThresholdSettings ThresholdSettings { get; set; }

    /// <summary>
    /// Throws KeyNotFoundException for an issue type that has not been set yet.
    /// </summary>
    public IIssueThresholdSettings GetIssueThresholdSettings(IssueType issueType) => myIssueThresholdSettings[issueType];

    public void SetIssueThresholdSettings(IssueType issueType, IIssueThresholdSettings issueThresholdSettings)
    {
      // Indexer assignment adds the entry or replaces an existing one for the same type.
      myIssueThresholdSettings[issueType] = issueThresholdSettings;
    }

    public INotificationsPublisher NotificationsPublisher { get; set; }

    public ICompletionSource CompletionSource { get; set; }

    public IStacktracePresenter StacktracePresenter { get; set; }
  }
}
