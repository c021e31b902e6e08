// Stands in for the coverage engine's usage statistics.

namespace JetBrains.dotCover.Model.Interface.Statistics;

public interface IDotCoverStatistics
{
  void DotCoverEngaged(StatsFeature feature);

  void NavigationPerformed(StatsNavigationType type);
}
