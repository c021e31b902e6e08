// Stands in for the coverage engine's usage statistics: the features a user engaged.

namespace JetBrains.dotCover.Model.Interface.Statistics;

public enum StatsFeature
{
  UnitTests,
  Rider,
  Popups,
  DocumentSummary,
  TreeSnapshot,
  CoveringTestsPopup
}
