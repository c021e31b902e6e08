using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;

namespace JetBrains.Rider.Model.UIAutomation
{
  /// <summary>
  /// The IDE model of an issue's details view: where it is scrolled to, word wrap, and the links and buttons the frontend
  /// reports back.
  /// </summary>
  public class BeIssueDetails : BeControl
  {
    public BeIssueDetails(object projectId, IconModel explainWithAiIcon)
    {
      ProjectId = projectId;
      ExplainWithAiIcon = explainWithAiIcon;
    }

    public object ProjectId { get; }
    public IconModel ExplainWithAiIcon { get; }
    public IViewableProperty<IssueDetailsScrollTo> ScrollTo { get; } = new ViewableProperty<IssueDetailsScrollTo>(IssueDetailsScrollTo.Issue);
    public IViewableProperty<bool> WordWrap { get; } = new ViewableProperty<bool>(false);
    public IViewableProperty<bool> IsAssistantAvailable { get; } = new ViewableProperty<bool>(false);
    public SimpleSignal IssueHelpLinkNavigate { get; } = new();
    public SimpleSignal StacktraceLinkNavigated { get; } = new();
    public SimpleSignal ExplainWithAi { get; } = new();
    public SimpleSignal StacktracePrevious { get; } = new();
    public SimpleSignal StacktraceNext { get; } = new();
  }
}
