/*
 * Shared logic for menu entries that hide the selected issue by adding an exclude filter built
 * from it. Each subclass passes two functions: one gives the caption suffix and one builds the
 * IssueFilter. Update shows the entry only when the context holds a single issue node and the
 * caption is not null or empty. Execute needs both that node and a FilterSettings component.
 */
using System;
using DPA.Core.Actions;
using DPA.Core.Processing.Impl;
using JetBrains.Annotations;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.Application.UI.Actions;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.DataContext;
using JetBrains.Util;

namespace JetBrains.DPA.Ide.Core.Actions
{
  public class ExcludeByActionBase : IExecutableAction
  {
    [NotNull] readonly Func<IssueNode, string?> myGetPresentation;
    [NotNull] readonly Func<IssueNode, IssueFilter> myCreateFilter;

    public ExcludeByActionBase([NotNull] Func<IssueNode, string?> getPresentation,
                               [NotNull] Func<IssueNode, IssueFilter> createFilter)
    {
      myGetPresentation = getPresentation;
      myCreateFilter = createFilter;
    }

    public bool Update(IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate)
    {
      var issueNode = context.GetData(DpaDataConstants.SingleIssueNode);
      if (issueNode is null)
      {
        return false;
      }

      var presentationCaption = myGetPresentation(issueNode);
      if (presentationCaption.IsNullOrEmpty())
      {
        return false;
      }

      // The caption is appended after a space, so text T and caption 'Foo' display as T 'Foo'.
      presentation.Text = presentation.Text + " " + presentationCaption;
      return true;
    }

    public void Execute(IDataContext context, DelegateExecute nextExecute)
    {
      var issueNode = context.GetData(DpaDataConstants.SingleIssueNode);
      var filterSettings = context.TryGetComponent<global::DPA.Core.SolutionComponents.FilterSettings>();
      // Update may have passed while FilterSettings is absent, so Execute checks again and does
      // nothing in that case.
      if (issueNode is null || filterSettings is null)
      {
        return;
      }

      var solution = context.GetData(ProjectModelDataConstants.SOLUTION);
      var solutionStatistics = solution?.GetComponent<global::DPA.Core.Session.ISolutionStatistics>();
      // With no solution in the context, the statistic is skipped but the filter is still added.
      solutionStatistics?.IgnoreByFilterAction(issueNode.IssueType);
      filterSettings.AddExcludeFilter(myCreateFilter(issueNode));
    }
  }
}
