// A node of the coverage tree as the frontend shows it: name, icon, percent and statement counts.
using System.Collections.Generic;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// An immutable node whose values are fixed when it is constructed.
  /// </summary>
  public sealed class RdDotCoverCoverageNode
  {
    /// <summary>
    /// The values are stored as given, with no checks. CoveragePercent is not computed from the
    /// counts: a node with 10 total and 3 uncovered statements carries whatever percent the caller
    /// passes in.
    /// </summary>
    public RdDotCoverCoverageNode(int id, string name, IconModel icon, int coveragePercent, int totalStatements, int uncoveredStatements, int priority,
      List<RdDotCoverCoverageNodeHighlightingRange> highlightingRanges, int kind)
    {
      Id = id;
      Name = name;
      Icon = icon;
      CoveragePercent = coveragePercent;
      TotalStatements = totalStatements;
      UncoveredStatements = uncoveredStatements;
      Priority = priority;
      HighlightingRanges = highlightingRanges;
      Kind = kind;
    }

    /// <summary>
    /// The int that the tree model's HasChildren, GetChildren and Navigate take.
    /// </summary>
    public int Id { get; }

    public string Name { get; }

    public IconModel Icon { get; }

    public int CoveragePercent { get; }

    public int TotalStatements { get; }

    public int UncoveredStatements { get; }

    public int Priority { get; }

    /// <summary>
    /// The same list object the caller passed, so changes made to that list later show through this
    /// node.
    /// </summary>
    public List<RdDotCoverCoverageNodeHighlightingRange> HighlightingRanges { get; }

    public int Kind { get; }
  }
}
