/*
 * Menu entry that excludes issues by module. The caption is the module name in single quotes, and
 * the filter fixes only the module field, leaving the others as '*'.
 */
using DPA.Core.Actions;
using DPA.Core.Processing.Impl;
using DPA.Core.Resources;
using JetBrains.Application.UI.ActionsRevised.Menu;

namespace JetBrains.DPA.Ide.Core.Actions
{
  [Action(typeof(Strings), nameof(Strings.Ignore_Exclude_ByModuleActionText), DefaultShortcutText = "")]
  public class ExcludeByModuleAction : ExcludeByActionBase
  {
    public ExcludeByModuleAction()
      : base(node => $"'{node.Module.Name}'",
        node => new IssueFilter("*", node.Module.Name, "*", "*")) { }
  }
}
