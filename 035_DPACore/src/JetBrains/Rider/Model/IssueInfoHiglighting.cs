// The IDE model's highlighted range [Start, End) of an issue's details text.

namespace JetBrains.Rider.Model
{
  public sealed record IssueInfoHiglighting(IssueInfoHighlightingId Id, int Start, int End);
}
