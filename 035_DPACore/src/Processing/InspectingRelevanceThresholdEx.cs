/*
 * Looks up a threshold by issue type and returns default(T) instead of throwing when the type has
 * no entry.
 */
using System.Collections.Generic;
using DPA.Core.Model;
using DPA.Core.Util;

namespace DPA.Core.Processing
{
    public static class InspectingRelevanceThresholdEx
    {
        public static T GetThreshold<T>(this IReadOnlyDictionary<IssueType, T> thresholds, IssueType key)
        {
            thresholds.TryGetValue(key, out var threshold);
            return threshold;
        }
    }
}
