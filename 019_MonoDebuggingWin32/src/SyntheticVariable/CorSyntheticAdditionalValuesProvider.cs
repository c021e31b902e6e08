/*
 * Binds the generic synthetic additional values provider to ICorValue and registers it as a
 * session component for CorDebuggerType. All behaviour lives in the base class, which gets the
 * three injected services unchanged.
 */
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.EvaluateResultValueTracker;
using Mono.Debugging.Backend.SyntheticVariable;
using Mono.Debugging.Backend.Values;

namespace Mono.Debugging.Win32.SyntheticVariable;

[DebuggerSessionComponent(typeof(CorDebuggerType))]
public class CorSyntheticAdditionalValuesProvider : SyntheticAdditionalValuesProvider<ICorValue>
{
  public CorSyntheticAdditionalValuesProvider(
    IValueServicesFacade<ICorValue> valueServicesFacade,
    SyntheticVariableManager<ICorValue> syntheticVariableManager,
    IEvaluateResultHolder<ICorValue> holder) : base(valueServicesFacade, syntheticVariableManager, holder)
  {
  }
}
