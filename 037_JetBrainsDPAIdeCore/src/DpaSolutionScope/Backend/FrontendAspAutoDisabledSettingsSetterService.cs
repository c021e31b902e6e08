/*
 * Keeps the backend protocol model and the ASP auto-disable settings in step, in both directions.
 * Three setting values (frame size, events per frame, on/off) flow one way, from the local
 * settings into the protocol properties, for the lifetime. Three protocol signals flow the other
 * way. Bind subscribes to each signal and, for every value received, queues a call to the matching
 * setter through the shell locks, using the setter's name as the name of the queued task.
 */
using System;
using DPA.Core.Presentation;
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Util;
using JetBrains.Rd.Impl;

namespace JetBrains.DPA.Ide.Core.DpaSolutionScope.Backend
{
  [UsedImplicitly]
  public class FrontendAspAutoDisabledSettingsSetterService
  {

    public FrontendAspAutoDisabledSettingsSetterService(
      IAspAutoDisabledSettings aspAutoDisabledSettings,
      DpaProtocolSolution solution,
      IShellLocks shellLocks,
      Lifetime lifetime
    )
    {

      aspAutoDisabledSettings.AutoDisableAspInspectionsFrameSize.FlowInto(lifetime,
        solution.AutoDisableAspInspectionsFrameSize);

      aspAutoDisabledSettings.AutoDisableAspInspectionsEventsPerFrameCount.FlowInto(lifetime,
        solution.AutoDisableAspInspectionsEventsPerFrameCount);

      aspAutoDisabledSettings.IsOnAutoDisableAspInspections.FlowInto(lifetime,
        solution.IsOnAutoDisableAspInspections);

      Bind(solution.IsAutoDisabledAspControllerActionDuration,
        aspAutoDisabledSettings.SetIsAutoDisabledAspControllerActionDurationInspection,
        nameof(aspAutoDisabledSettings.SetIsAutoDisabledAspControllerActionDurationInspection), lifetime,
        shellLocks);

      Bind(solution.IsAutoDisabledAspHandlerDuration,
        aspAutoDisabledSettings.SetIsAutoDisabledAspHandlerDurationInspection,
        nameof(aspAutoDisabledSettings.SetIsAutoDisabledAspHandlerDurationInspection), lifetime, shellLocks);

      Bind(solution.IsAutoDisabledAspViewComponentDuration,
        aspAutoDisabledSettings.SetIsAutoDisabledAspViewComponentDurationInspection,
        nameof(aspAutoDisabledSettings.SetIsAutoDisabledAspViewComponentDurationInspection), lifetime, shellLocks);
    }

    /// <summary>
    /// The setter is not called inside the signal handler; it runs later from the shell-locks
    /// queue. Both the subscription and any queued call are tied to the given lifetime.
    /// </summary>
    private static void Bind(RdSignal<bool> from, [NotNull] Action<bool> to, string name, Lifetime lifetime, IShellLocks shellLocks)
    {
      from.Advise(lifetime, value => shellLocks.Queue(lifetime, name, () => to(value)));
    }
  }
}
