/*
 * Binds the synthetic variable manager to ICorValue for CorDebuggerType sessions and adds one
 * override. When an evaluation throws in the debuggee, the thrown exception object becomes a
 * synthetic variable reference.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.EvaluateResultValueTracker;
using Mono.Debugging.Backend.SyntheticVariable;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Evaluation;

namespace Mono.Debugging.Win32.SyntheticVariable;

[DebuggerSessionComponent(typeof(CorDebuggerType))]
public class CorSyntheticVariableManager : SyntheticVariableManager<ICorValue>
{
  private readonly CorDebuggerSession mySession;
  
  public CorSyntheticVariableManager(
    IValueRoleFactory<ICorValue> valueRoleFactory,
    IEvaluateResultHolder<ICorValue> evaluationResultHolder, 
    CorDebuggerSession session) : base(valueRoleFactory, evaluationResultHolder)
  {
    mySession = session;
  }

  protected override bool TryGetSyntheticFromEvalException(EvaluatorExceptionThrownException<ICorValue> evalException,
    out IImmediateSyntheticVariable<ICorValue>? result)
  {
    // The reference is typed by the exception value's exact runtime type, resolved to metadata
    // through the session, so a derived exception shows its own type. The domain comes from the
    // current evaluation result holder, and the method always reports success.
    result = new SyntheticVariableReference<ICorValue>(
      evalException.Exception,
      ResultKey,
      ValueRoleFactory,
      evalException.Exception.Value.GetExactType().GetMetadataType(mySession),
      EvaluateResultHolder.DomainId
    );

    return true;
  }
}
