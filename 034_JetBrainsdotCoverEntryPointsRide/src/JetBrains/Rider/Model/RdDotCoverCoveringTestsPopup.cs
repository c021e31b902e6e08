// A popup listing the tests that cover a piece of code, with their results.
using System;
using JetBrains.Core;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// Holds the popup's state, the counts of its failed and outdated tests, and its list of tests.
  /// </summary>
  [RdModel]
  public class RdDotCoverCoveringTestsPopup : RdReflectionBindableBase
  {
    /// <summary>
    /// Creates the reactive members before the public constructor writes CoveredEntityName.
    /// </summary>
    private RdDotCoverCoveringTestsPopup() => DotCoverModels.Init(this);

    public RdDotCoverCoveringTestsPopup(string coveredEntityName) : this() => CoveredEntityName.Value = coveredEntityName;

    public RdProperty<string> CoveredEntityName { get; }

    public RdSignal<Unit> Close { get; }

    public RdProperty<bool> Finished { get; }

    /// <summary>
    /// The failed and outdated counts are plain properties, not derived from Tests here.
    /// </summary>
    public RdProperty<int> FailedTestCount { get; }

    public RdProperty<int> OutdatedTestCount { get; }

    public RdProperty<bool> TestsAreRunning { get; }

    /// <summary>
    /// The keys are session Guids, the same kind as RdDotCoverCoveringTestId.SessionId.
    /// </summary>
    public RdMap<Guid, string> SessionNames { get; }

    public RdList<RdDotCoverCoveringTest> Tests { get; }
  }
}
