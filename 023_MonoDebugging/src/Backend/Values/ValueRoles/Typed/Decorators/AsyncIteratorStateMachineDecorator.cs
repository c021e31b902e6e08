/*
 * Extends the async state-machine decorator for async iterators. It adds access to the
 * <>v__promiseOfValueOrEnd field as a ManualResetValueTaskSourceCore decorator, or null when that
 * field is not found.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueReferences;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators
{
  public class AsyncIteratorStateMachineDecorator<TValue> : AsyncStateMachineDecorator<TValue> where TValue : class
  {
    public AsyncIteratorStateMachineDecorator([NotNull] IObjectValueRole<TValue> valueRole) : base(valueRole)
    {
    }

    public ManualResetValueTaskSourceCoreDecorator<TValue> GetPromiseOfValueOrEnd()
    {
      var reference = this.GetInstanceFieldReference("<>v__promiseOfValueOrEnd", false);
      if (reference == null)
        return null;
      
      return reference.AsManualResetValueTaskSourceCore(CreationOptions);
    }
  }
}
