/*
 * Supplies threshold values per IssueType, an issue count and an optional tree-resolution
 * threshold.
 */
using System.Collections.Generic;
using DPA.Core.Model;

namespace DPA.Core.Processing
{
  public interface IInspectingRelevanceThreshold
  {
    int IssuesCount { get; }
    IReadOnlyDictionary<IssueType, long> GetThresholds();

    long? ResolveTreeThreshold { get; }
  }
}
