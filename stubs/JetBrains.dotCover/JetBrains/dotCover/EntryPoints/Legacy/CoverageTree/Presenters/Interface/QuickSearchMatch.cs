// Stands in for the coverage engine's place of a quick search match in a node's name.

namespace JetBrains.dotCover.EntryPoints.Legacy.CoverageTree.Presenters.Interface;

public readonly record struct QuickSearchMatch(int Start, int Count);
