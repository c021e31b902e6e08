/*
 * Adapts the protocol solution's ASP auto-disable settings to IAspAutoDisabledSettings. The
 * frame-count, frame-size and on/off properties are taken from the solution when the component is
 * built. Each of the three setter methods pushes its flag back through a matching signal on the
 * solution, and nothing is stored locally except the solution reference.
 */
using System;
using DPA.Core.Presentation;
using DPA.Core.Settings;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Util;

namespace JetBrains.DPA.Protocol.Backend.DpaSolutionScope
{
    [UsedImplicitly]
    public class BackendAspAutoDisabledSettings : IAspAutoDisabledSettings
    {
        /// <summary>
        /// Kept after construction only so the setter methods can reach the solution's signals.
        /// </summary>
        private readonly DpaProtocolSolution myRoot;

        public BackendAspAutoDisabledSettings(DpaProtocolSolution solution, Lifetime lifetime)
        {
            myRoot = solution;
            // Taken as they are from the solution at construction, with no local default or
            // conversion.
            AutoDisableAspInspectionsEventsPerFrameCount = solution.AutoDisableAspInspectionsEventsPerFrameCount;
            AutoDisableAspInspectionsFrameSize = solution.AutoDisableAspInspectionsFrameSize;
            IsOnAutoDisableAspInspections = solution.IsOnAutoDisableAspInspections;
        }

        public IReadonlyProperty<int> AutoDisableAspInspectionsEventsPerFrameCount { get; }
        public IReadonlyProperty<TimeSpan> AutoDisableAspInspectionsFrameSize { get; }
        public IReadonlyProperty<bool> IsAutoDisabledAspControllerActionDurationInspection { get => throw new NotImplementedException(nameof(IsAutoDisabledAspControllerActionDurationInspection)); }
        public IReadonlyProperty<bool> IsAutoDisabledAspHandlerDurationInspection { get => throw new NotImplementedException(nameof(IsAutoDisabledAspHandlerDurationInspection)); }
        public IReadonlyProperty<bool> IsAutoDisabledAspViewComponentDurationInspection { get => throw new NotImplementedException(nameof(IsAutoDisabledAspViewComponentDurationInspection)); }
        public IReadonlyProperty<bool> IsOnAutoDisableAspInspections { get; }

        public void SetIsAutoDisabledAspControllerActionDurationInspection(bool isAutoDisabled)
        {
            // Each setter fires the new flag on the solution and keeps no copy, so whoever listens
            // to that signal on the solution side owns the value.
            myRoot.IsAutoDisabledAspControllerActionDuration.Fire(isAutoDisabled);
        }

        public void SetIsAutoDisabledAspHandlerDurationInspection(bool isAutoDisabled)
        {
            myRoot.IsAutoDisabledAspHandlerDuration.Fire(isAutoDisabled);
        }

        public void SetIsAutoDisabledAspViewComponentDurationInspection(bool isAutoDisabled)
        {
            myRoot.IsAutoDisabledAspViewComponentDuration.Fire(isAutoDisabled);
        }
    }
}
