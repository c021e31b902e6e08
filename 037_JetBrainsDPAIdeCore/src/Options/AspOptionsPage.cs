using DPA.Core.Resources;
using DPA.Core.Settings;
using JetBrains.Application.Help;
using JetBrains.Application.UI.Help;
using JetBrains.Application.UI.Options;
using JetBrains.Util;

namespace JetBrains.DPA.Ide.Core.Options
{
  /// <summary>
  /// Sequence sets its position among the pages under the parent DPA options page.
  /// </summary>
  [OptionsPage(PageId, "Asp", typeof(global::DPA.Core.resources.DpaCore.ThemedIcons.DpaCoreThemedIcons.Asp),
    ParentId = "DpaOptionsPageId",
    NameResourceType = typeof(Strings), NameResourceName = nameof(Strings.AspTabTitle),
    Sequence = 4, HelpKeyword = HelpId.DpaAspAnalysisSettings)]
  public class AspOptionsPage : IdeIssuesOptionsPageBase
  {
    public const string PageId = "DpaAspOptionsPageId";
  }
}
