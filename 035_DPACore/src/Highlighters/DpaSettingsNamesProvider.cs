using JetBrains.TextControl.DocumentMarkup;

namespace DPA.Core.Highlighters
{
  /// <summary>
  /// Names the colour settings of the DPA highlighters in the IDE's settings.
  /// </summary>
  public class DpaSettingsNamesProvider : PrefixBasedSettingsNamesProvider
  {
    public DpaSettingsNamesProvider() : base(HighlighterIds.GroupPrefix, "DPA")
    {
    }
  }
}
