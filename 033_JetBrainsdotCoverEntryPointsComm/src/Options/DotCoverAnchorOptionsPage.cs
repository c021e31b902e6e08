/*
 * Registers an empty options page for dotCover that can also appear in the standalone product. It
 * draws its title from the resource strings and its help topic from the testing options page, and
 * adds no settings of its own.
 */
using JetBrains.Application.Help;
using JetBrains.Application.UI.Options;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.dotCover.EntryPoints.Legacy.Options;
using JetBrains.dotCover.Resources;
using JetBrains.IDE.UI.Options;
using JetBrains.Lifetimes;

namespace JetBrains.dotCover.EntryPoints.Common.Options
{
  /// <summary>
  /// The page is registered under PageId with a null parent id, and Sequence 5 sets its position in
  /// the options tree.
  /// </summary>
  [DotCoverStandaloneCompatibleOptionsPage(PageId, null, HelpKeyword = HelpIdTopics.Options.Explore.Testing.PageId, NameResourceType = typeof(Strings), NameResourceName = "DotCoverOptions_Anchor_PageTitle", Sequence = 5)]
  public class DotCoverAnchorOptionsPage : BeSimpleOptionsPage
  {
    /// <summary>
    /// The same constant is passed to the registration attribute, so the page's id is defined in
    /// one place.
    /// </summary>
    public const string PageId = "DotCoverPageId";

    public DotCoverAnchorOptionsPage(Lifetime lifetime, OptionsPageContext optionsPageContext, OptionsSettingsSmartContext optionsSettingsSmartContext)
      : base(lifetime, optionsPageContext, optionsSettingsSmartContext, false)
    {
    }
  }
}
