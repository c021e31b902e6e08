/*
 * Dark-theme hex background color for the issue-frame highlighter registered in HighlighterIds.
 */
namespace DPA.Core.Highlighters
{
    public static class HighlighterColorsDark
    {
        public const string IssueFrame = "#493927";
    }
}
