/*
 * Emits suspicions through a signal and exposes its ProcessingState as a read-only observable
 * property.
 */
using DPA.Core.Model;
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using JetBrains.Collections.Viewable;

namespace DPA.Core.Session
{
  public interface IInspector
  {
    ISignal<Suspicion> OnSuspicion { get; }
    IReadonlyProperty<ProcessingState> ProcessingState { get; }
  }
}
