// Stands in for the coverage engine's usage statistics: where a navigation came from.

namespace JetBrains.dotCover.Model.Interface.Statistics;

public enum StatsNavigationType
{
  ResultsTable
}
