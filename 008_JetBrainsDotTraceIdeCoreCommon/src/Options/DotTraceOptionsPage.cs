/*
 * Registers an empty "dotTrace" options page with no controls of its own. Its PageId matches the
 * ParentId of the General page, so that page is listed under it.
 */
using JetBrains.Application.Help;
using JetBrains.Application.UI.Options;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.IDE.UI.Options;
using JetBrains.Lifetimes;

namespace JetBrains.DotTrace.Ide.Core.Common.Options
{
  [OptionsPage(PageId, "dotTrace", null, Sequence = 5.4, HelpKeyword = HelpId.dotTrace)]
  public class DotTraceOptionsPage : BeSimpleOptionsPage
  {
    public const string PageId = "dotTrace";

    public DotTraceOptionsPage(Lifetime lifetime, OptionsPageContext optionsPageContext,
      OptionsSettingsSmartContext optionsSettingsSmartContext, bool wrapInScrollablePanel = false) : base(lifetime, optionsPageContext, optionsSettingsSmartContext,
      wrapInScrollablePanel)
    {
    }
  }
}
