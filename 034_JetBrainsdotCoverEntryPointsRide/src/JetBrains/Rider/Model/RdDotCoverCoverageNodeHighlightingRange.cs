// A part of a coverage tree node's name that matches the search.
namespace JetBrains.Rider.Model
{
  public sealed record RdDotCoverCoverageNodeHighlightingRange(int Start, int End);
}
