/*
 * Menu entry that excludes issues by method. The caption formats the method name and its
 * namespace-and-type into a resource string. The filter matches any process and module ('*') but
 * only that type and method name.
 */
using DPA.Core.Actions;
using DPA.Core.Processing.Impl;
using DPA.Core.Resources;
using JetBrains.Application.UI.ActionsRevised.Menu;

namespace JetBrains.DPA.Ide.Core.Actions
{
  [Action(typeof(Strings), nameof(Strings.Ignore_Exclude_ByMethodActionText), DefaultShortcutText = "")]
  public class ExcludeByMethodAction : ExcludeByActionBase
  {
    public ExcludeByMethodAction()
      : base(node =>
          string.Format(Strings.Ignore_Exclude_ByMethodFromClassAction,
            node.MethodNameParts.Name, node.MethodNameParts.NamespaceAndType),
        node => new IssueFilter("*", "*", node.MethodNameParts.NamespaceAndType,
          node.MethodNameParts.Name)) { }
  }
}
