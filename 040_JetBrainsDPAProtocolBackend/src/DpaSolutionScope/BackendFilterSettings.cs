/*
 * Keeps a local FilterState property that starts with two empty filter lists. It is overwritten
 * with every filter state the protocol solution reports, after that stream has been routed through
 * SwitchToMainThread with the shell locks.
 */
using DPA.Core.Processing.Impl;
using DPA.Core.SolutionComponents;
using DPA.Core.Util;
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.DPA.Protocol.Backend.DpaSolutionScope
{
    [UsedImplicitly]
    public class BackendFilterSettings : IFilterSettings
    {
        public BackendFilterSettings([NotNull] DpaProtocolSolution solution, IShellLocks locks, Lifetime lifetime)
        {
            // The empty state gives readers a value before the solution reports anything.
            var filterStateProperty = new ViewableProperty<FilterState>(new FilterState(EmptyList<IssueFilter>.Instance, EmptyList<IssueFilter>.Instance));
            FilterState = filterStateProperty;

            var filterStateObservable = solution.FilterState
                .SwitchToMainThread(lifetime, locks);
            // Each reported state replaces the current one whole; nothing is merged.
            filterStateObservable.Advise(lifetime, filterState =>
            {
                filterStateProperty.Value = filterState;
            });
        }

        public IReadonlyProperty<FilterState> FilterState { get; }
    }
}
