/*
 * Mirrors the filter settings' state into the protocol solution's FilterState for the component's
 * lifetime. AdviseNotNull skips null values, so a null state leaves the last pushed value in
 * place.
 */
using DPA.Core.Model;
using DPA.Core.Processing.Impl;
using DPA.Core.SolutionComponents;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Ide.Core.DpaProcessingScope;

[UsedImplicitly]
public class FrontendFilterSetterService
{
    public FrontendFilterSetterService(IFilterSettings filterSettings, DpaProtocolSolution solution, Lifetime lifetime)
    {
        filterSettings.FilterState.AdviseNotNull(lifetime, filterState => solution.FilterState.Value = filterState);
    }
}
