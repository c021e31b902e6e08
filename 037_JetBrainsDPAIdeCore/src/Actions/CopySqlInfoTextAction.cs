/*
 * Copies SQL text from one selected issue node to the clipboard: a SQL command node gives its
 * command text, a connection-count node gives its connection string. Update chooses the menu label
 * by node type, and Execute reads the same data key again to pick the text to copy.
 */
using DPA.Core.Actions;
using DPA.Core.Resources;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.Components;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.Application.UI.Actions;
using JetBrains.DPA.Ide.Core.Presentation;
#nullable disable
namespace JetBrains.DPA.Ide.Core.Actions
{
  [Action(typeof (Strings), "CopyCommandTextActionText")]
  public class CopySqlInfoTextAction : IExecutableAction
  {
    public bool Update(IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate)
    {
      // If no single issue node is in the context, the switch gets null and falls to default, so
      // the action is disabled.
      switch (context.GetData<IssueNode>(DpaDataConstants.SingleIssueNode))
      {
        case SqlCommandIssueNode _:
          presentation.Text = Strings.CopyCommandTextActionText;
          // The label is set even when this returns false; the action is enabled only if a
          // clipboard component resolves.
          return context.TryGetComponent<Clipboard>() != null;
        case SqlConnectionCountIssueNode _:
          presentation.Text = Strings.CopyConnectionStringActionText;
          return context.TryGetComponent<Clipboard>() != null;
        default:
          return false;
      }
    }

    public void Execute(IDataContext context, DelegateExecute nextExecute)
    {
      IssueNode data = context.GetData<IssueNode>(DpaDataConstants.SingleIssueNode);
      // A null node or any other node type copies nothing. The cases below call GetComponent
      // directly and rely on the clipboard that Update required.
      switch (data)
      {
        case null:
          break;
        case SqlCommandIssueNode _:
          context.GetComponent<Clipboard>().SetText(((SqlCommandIssueNode) data).CommandText);
          break;
        case SqlConnectionCountIssueNode _:
          context.GetComponent<Clipboard>().SetText(((SqlConnectionCountIssueNode) data).ConnectionString);
          break;
      }
    }
  }
}
