/*
 * Merges a set of inspections into one inspector. It folds each inspection's ProcessingState into
 * a single combined property that starts from Ready. Every suspicion an inspection raises is
 * re-fired on this object's own OnSuspicion signal. Both the combining and the subscriptions are
 * bound to the constructor's lifetime.
 */
using System;
using DPA.Core.Assembler;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Lifetimes;

namespace DPA.Core.Session.Impl
{
  [UsedImplicitly]
  public class Inspector : IInspector
  {
    public ISignal<Suspicion> OnSuspicion { get; } = new Signal<Suspicion>();

    public Inspector(Lifetime lifetime,
      SessionId sessionId,
      IAsyncDataControllerGroup asyncDataControllerGroup,
      [NotNull] IIssueTypeServiceLocator<IInspection> inspections)
    {
      if (inspections == null)
        throw new ArgumentNullException(nameof(inspections));

      // With no registered inspections, the result stays the initial constant Ready property.
      IReadonlyProperty<ProcessingState> processingState =
        new ViewableProperty<ProcessingState>(DPA.Core.Processing.ProcessingState.Ready);
      foreach (var inspection in inspections.AllServices)
      {
        // Each Combine call wraps the previous result, so the final property depends on all
        // inspections in enumeration order.
        processingState = processingState.Combine(inspection.ProcessingState, lifetime);
        inspection.OnSuspicion.Advise(lifetime, OnInspectionSuspicion);
      }

      ProcessingState = processingState;
    }

    private void OnInspectionSuspicion(Suspicion suspicion)
    {
      OnSuspicion.Fire(suspicion);
    }

    public IReadonlyProperty<ProcessingState> ProcessingState { get; }
  }
}
