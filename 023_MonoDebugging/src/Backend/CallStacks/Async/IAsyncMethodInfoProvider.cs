/*
 * Looks up AsyncMethodInfo either from an async state machine decorator or from an async stack
 * frame, for a chosen symbols source type. Either overload may return null.
 */
using Debugger.Common;
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;

namespace Mono.Debugging.Backend.CallStacks.Async
{
    public interface IAsyncMethodInfoProvider<TValue, in TModule, TFrame> where TValue : class
    {
        [CanBeNull]
        AsyncMethodInfo Retrieve([NotNull] AsyncStateMachineDecorator<TValue> asyncStateMachine,
            SymbolsSourceType symbolsSourceType);

        [CanBeNull]
        AsyncMethodInfo Retrieve([NotNull] AsyncStackFrame<TFrame> frame, SymbolsSourceType symbolsSourceType);
    }
}
