/*
 * Registers one highlighter group and two highlighters: an issue-frame rectangle with light and
 * dark backgrounds, and a gutter mark. Both highlighter ids are built from a single shared base
 * string, and both highlighters transmit updates.
 */
using DPA.Core.Resources;
using JetBrains.TextControl.DocumentMarkup;

namespace DPA.Core.Highlighters
{
    [RegisterHighlighterGroup("DPA",
        "DPA",
        HighlighterGroupPriority.NORMAL_ATTRIBUTE,
        RiderNamesProviderType = typeof(DpaSettingsNamesProvider))]
    [RegisterHighlighter(IssueFrame,
        EffectType = EffectType.RECTANGLE,
        BackgroundColor = HighlighterColorsLight.IssueFrame,
        DarkBackgroundColor = HighlighterColorsDark.IssueFrame,
        TransmitUpdates = true,
        RiderPresentableNameResourceName = nameof(Strings.DynamicProgramAnalysisHighlighterIssue_Text),
        RiderPresentableNameResourceType = typeof(Strings))]
    [RegisterHighlighter(Gutter,
        EffectType = EffectType.GUTTER_MARK,
        GutterMarkType = typeof(DpaGutterMarkType),
        TransmitUpdates = true
        )]
    // ReSharper disable once InconsistentNaming
    public static class HighlighterIds
    {
        public const string GroupPrefix = "Dynamic Program Analysis";
        private const string BaseCodeHighlighterId = "Dynamic Program Analysis Highlighter";
        /// <summary>
        /// Evaluates to the base id followed by " (Issue frame)"; because it is const, it can serve
        /// as an attribute argument above.
        /// </summary>
        public const string IssueFrame = BaseCodeHighlighterId + " (Issue frame)";
        public const string Gutter = BaseCodeHighlighterId + " (Gutter)";
    }
}
