/*
 * Mirrors the protocol solution's per-issue thresholds into a dictionary keyed by IssueType, which
 * readers get through Thresholds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Presentation;
using DPA.Core.Util;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Protocol.Backend.DpaSolutionScope
{
    [UsedImplicitly]
    public class BackendThresholdSettings : IThresholdSettings
    {
        public BackendThresholdSettings([NotNull] DpaProtocolSolution solution, Lifetime lifetime)
        {
            // Starts with an empty dictionary so that Thresholds has a value before the solution
            // reports its first list.
            var thresholdsProperty = new ViewableProperty<IReadOnlyDictionary<IssueType, long>>(new Dictionary<IssueType, long>());
            solution.Thresholds.Advise(lifetime, thresholds =>
            {
                // Each update replaces the whole map: [{A, 100}, {B, 250}] becomes {A: 100, B:
                // 250}, and a repeated IssueType in one list makes ToDictionary throw.
                thresholdsProperty.Value = thresholds.ToDictionary(element => element.IssueType, element => element.Threshold);
            });

            Thresholds = thresholdsProperty;
        }

        public IReadonlyProperty<IReadOnlyDictionary<IssueType, long>> Thresholds { get; }

        public void SetThreshold(IssueType type, long modelValue)
        {
            throw new NotImplementedException();
        }
    }
}
