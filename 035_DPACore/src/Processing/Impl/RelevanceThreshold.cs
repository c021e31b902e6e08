/*
 * Exposes per-issue-type relevance thresholds from settings, both as a snapshot dictionary and as
 * the live settings property. It also provides a fixed issue-count limit and an optional
 * resolve-tree threshold derived from the smallest configured threshold.
 */
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Presentation;
using JetBrains.Annotations;

namespace DPA.Core.Processing.Impl
{
  // do not remove, used in Component model
  [UsedImplicitly]
  public class RelevanceThreshold : IInspectingRelevanceThreshold, IPresentingRelevanceThreshold
  {
    private readonly IThresholdSettings mySettings;
    private const long ResolveTreeAccuracyThreshold = 10 * 1024 * 1024;  // 10 MB
    private const long ResolveTreeThresholdValue = 1269760;
    public int IssuesCount { get; } = 1000;

    public RelevanceThreshold([NotNull] IThresholdSettings settings) => mySettings = settings;

    public IReadOnlyDictionary<IssueType, long> GetThresholds() => mySettings.Thresholds.Value;

    public JetBrains.Collections.Viewable.IReadonlyProperty<IReadOnlyDictionary<IssueType, long>> Thresholds => mySettings.Thresholds;
    /// <summary>
    /// Yields the fixed value only when every configured threshold exceeds the accuracy limit, and
    /// null otherwise; Min throws if the dictionary is empty.
    /// </summary>
    public long? ResolveTreeThreshold => GetThresholds().Values.Min() > ResolveTreeAccuracyThreshold ? ResolveTreeThresholdValue : (long?) null;
  }
}
