/*
 * Keeps the protocol solution's Thresholds in step with the threshold settings, for the
 * component's lifetime.
 */
using System.Linq;
using DPA.Core.Presentation;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Ide.Core.DpaSolutionScope.Backend;

[UsedImplicitly]
public class FrontendThresholdSetterService
{
    public FrontendThresholdSetterService(IThresholdSettings thresholdSettings, DpaProtocolSolution solution, Lifetime lifetime)
    {
        thresholdSettings.Thresholds.Advise(lifetime,
            value =>
            {
                // On each change, every key/value entry becomes an IssueThreshold, and a fresh
                // array replaces the previous one whole.
                solution.Thresholds.Value =
                    value.Select(item => new IssueThreshold(item.Key, item.Value)).ToArray();
            });
    }
}
