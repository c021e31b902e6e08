/*
 * Publishes a read-only map from each issue type to its 64-bit threshold for presenting issues.
 */
using System;
using System.Collections.Generic;
using DPA.Core.Model;
using JetBrains.Collections.Viewable;

namespace DPA.Core.Presentation
{
    public interface IPresentingRelevanceThreshold
    {
        IReadonlyProperty<IReadOnlyDictionary<IssueType, Int64>> Thresholds { get; } 
    }
}
