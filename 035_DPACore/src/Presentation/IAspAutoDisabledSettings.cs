/*
 * Settings for automatically disabling the ASP.NET duration inspections: an events-per-frame
 * count, a frame length, a master switch, and a disabled flag for each inspection.
 */
using System;
using JetBrains.Collections.Viewable;

namespace DPA.Core.Presentation
{
    public interface IAspAutoDisabledSettings
    {
        IReadonlyProperty<int> AutoDisableAspInspectionsEventsPerFrameCount { get; }
        IReadonlyProperty<TimeSpan> AutoDisableAspInspectionsFrameSize { get; }
        IReadonlyProperty<bool> IsAutoDisabledAspControllerActionDurationInspection { get; }
        IReadonlyProperty<bool> IsAutoDisabledAspHandlerDurationInspection { get; }
        IReadonlyProperty<bool> IsAutoDisabledAspViewComponentDurationInspection { get; }
        IReadonlyProperty<bool> IsOnAutoDisableAspInspections { get; }

        /// <summary>
        /// Only the three per-inspection flags have setters here; the count, the frame size and the
        /// master switch are read-only through this interface.
        /// </summary>
        void SetIsAutoDisabledAspControllerActionDurationInspection(bool isAutoDisabled);

        void SetIsAutoDisabledAspHandlerDurationInspection(bool isSet);

        void SetIsAutoDisabledAspViewComponentDurationInspection(bool isSet);
    }
}
