using DPA.Core.Presentation;
using DPA.Core.Resources;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.Actions;
using JetBrains.Application.UI.ActionsRevised.Menu;

namespace DPA.Core.Actions
{
  /// <summary>
  /// Raises the threshold of the selected issue's type to its metric, so the issues below it are no longer shown.
  /// </summary>
  [Action(typeof(Strings), nameof(Strings.Ignore_HideSmallerActionText))]
  public class HideSmallerAction : IExecutableAction
  {
    public bool Update(IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate) =>
      context.GetData(DpaDataConstants.SingleIssueNode) != null && context.TryGetComponent<IThresholdSettings>() != null;

    public void Execute(IDataContext context, DelegateExecute nextExecute)
    {
      var issueNode = context.GetData(DpaDataConstants.SingleIssueNode);
      if (issueNode != null)
        context.TryGetComponent<IThresholdSettings>()?.SetThreshold(issueNode.IssueType, issueNode.MaxMetric);
    }
  }
}
