/*
 * Menu entry that excludes issues by type. The namespace-and-type string is both the quoted
 * caption and the filter's third field, and every other field is '*'.
 */
using DPA.Core.Actions;
using DPA.Core.Processing.Impl;
using DPA.Core.Resources;
using JetBrains.Application.UI.ActionsRevised.Menu;

namespace JetBrains.DPA.Ide.Core.Actions
{
  [Action(typeof(Strings), nameof(Strings.Ignore_Exclude_ByClassActionText), DefaultShortcutText = "")]
  public class ExcludeByTypeAction : ExcludeByActionBase
  {
    public ExcludeByTypeAction()
      : base(node => $"'{node.MethodNameParts.NamespaceAndType}'",
        node => new IssueFilter("*", "*", node.MethodNameParts.NamespaceAndType, "*")) { }
  }
}
