/*
 * Registers a "Debugger" highlighter group and two highlighters: a purple dotted line on the error
 * layer and an EncDebuggerGutterMark gutter mark. It also exposes their ids as constants, each
 * built by appending text to the group id.
 */
using JetBrains.TextControl.DocumentMarkup;

namespace JetBrains.Rider.Roslyn.Host.Daemon
{
  [RegisterHighlighterGroup(GROUP_ID,
    "Debugger",
    HighlighterGroupPriority.COMA_MARKER_GROUP,

    RiderNamesProviderType = typeof(DebuggerHighlighterGroupNamesProvider),
    RiderPresentableNameResourceType = typeof(Resources.Strings),
    RiderPresentableNameResourceName = "DebuggerHighlighterGroup")]
  [RegisterHighlighter(ATTRIBUTE_PREFIX + " Edit & Continue Unable to Apply Changes",
    Layer = HighlighterLayer.ERROR,
    EffectType = EffectType.DOTTED_LINE,
    ForegroundColor = "#C700FF",
    DarkForegroundColor = "#9200FF")]
  [RegisterHighlighter(UNABLE_TO_APPLY_CHANGES_MARKER_ID,
    Layer = HighlighterLayer.WARNING + HighlighterLayer.DEFAULT, EffectType = EffectType.GUTTER_MARK,
    GutterMarkType = typeof(EncDebuggerGutterMark))]
  public static class DebuggerHighlighterAttributeIds
  {
    private const string GROUP_ID = "ReSharper Debugger";

    public const string ATTRIBUTE_PREFIX = GROUP_ID;
    /// <summary>
    /// Same string as the dotted-line highlighter registered above, so editing one literal alone
    /// makes them refer to different highlighters.
    /// </summary>
    public const string UNABLE_TO_APPLY_CHANGES = ATTRIBUTE_PREFIX + " Edit & Continue Unable to Apply Changes";   
    /// <summary>
    /// The suffix keeps the gutter-mark id distinct from the dotted-line id.
    /// </summary>
    public const string UNABLE_TO_APPLY_CHANGES_MARKER_ID = UNABLE_TO_APPLY_CHANGES + " Gutter Mark";
  }
}
