/*
 * Turns the protocol solution's list of per-issue enable flags into a dictionary keyed by
 * IssueType and exposes it as EnabledInspections, routed through SwitchToMainThread with the shell
 * locks. EnableAllocationsUnderDebugging is taken from the solution as is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Presentation;
using DPA.Core.Util;
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Protocol.Backend.DpaSolutionScope
{
    [UsedImplicitly]
    public class BackendEnableInspectionsSettings : IEnableInspectionsSettings
    {
        public BackendEnableInspectionsSettings([NotNull] DpaProtocolSolution solution, IShellLocks locks, Lifetime lifetime)
        {
            // Created with no initial value, so it holds a dictionary only after the solution
            // reports its first list.
            var enableInspectionsProperty = new ViewableProperty<IReadOnlyDictionary<IssueType, bool>>();
            solution.EnabledInspections.Advise(lifetime, issueEnables =>
            {
                // Each update replaces the whole dictionary: for example [{A, true}, {B, false}]
                // becomes {A: true, B: false}, and a repeated IssueType in one list makes
                // ToDictionary throw.
                enableInspectionsProperty.Value = issueEnables.ToDictionary(element => element.IssueType, element => element.IsEnabled);
            });

            EnabledInspections = enableInspectionsProperty
                .SwitchToMainThread(lifetime, locks);
            EnableAllocationsUnderDebugging = solution.EnableAllocationsUnderDebugging;
        }

        public IReadonlyProperty<IReadOnlyDictionary<IssueType, bool>> RequestedInspections => throw new NotImplementedException(nameof(RequestedInspections));
        public IReadonlyProperty<IReadOnlyDictionary<IssueType, bool>> EnabledInspections { get; }
        public IReadonlyProperty<bool> EnableAllocationsUnderDebugging { get; }

        public void SetEnable(IssueType type, bool value)
        {
            throw new NotImplementedException();
        }
    }
}
