// Stands in for the coverage engine's usage statistics, counted in memory.
using System.Collections.Generic;
using JetBrains.Application;

namespace JetBrains.dotCover.Model.Interface.Statistics;

[ShellComponent]
public class DotCoverStatistics : IDotCoverStatistics
{
  public Dictionary<StatsFeature, int> Engaged { get; } = new();

  public void DotCoverEngaged(StatsFeature feature) => Engaged[feature] = Engaged.GetValueOrDefault(feature) + 1;

  public void NavigationPerformed(StatsNavigationType type)
  {
  }
}
