/*
 * Light-theme hex background color for the issue-frame highlighter registered in HighlighterIds.
 */
namespace DPA.Core.Highlighters
{
    public static class HighlighterColorsLight
    {
        public const string IssueFrame = "#F2DDC4";
    }
}
