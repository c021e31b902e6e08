/*
 * Exposes the protocol solution's ASP issue outdate timeout, a nullable TimeSpan, as the read-only
 * property that OutdateSettingsBase requires.
 */
using System;
using DPA.Core.Presentation;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Util;

namespace JetBrains.DPA.Protocol.Backend.DpaSolutionScope
{
    [UsedImplicitly]
    public class BackendOutdateSettings : OutdateSettingsBase
    {
        public BackendOutdateSettings(DpaProtocolSolution solution, Lifetime lifetime)
        {
            // The solution value is wrapped as a named property and then viewed read-only for the
            // given lifetime.
            AspIssuesOutdateTimeout = solution.AspIssuesOutdateTimeout.AsIProperty("AspIssuesOutdateTimeout").AsReadOnly(lifetime);
        }

        public override IReadonlyProperty<TimeSpan?> AspIssuesOutdateTimeout { get; }
    }
}
