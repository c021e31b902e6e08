/*
 * Tells the stepper to step through methods declared on AsyncValueTaskMethodBuilder, whether it is
 * the non-generic type or a constructed form of its generic definition.
 */
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.Steppers;

namespace Mono.Debugging.Win32.Steppers.Impl
{
    [DebuggerSessionComponent(typeof(CorDebuggerType))]
    public class CorValueTaskShouldStepThroughHandler : ICustomShouldStepThroughHandler<Threads.ICorThread, CorAfterStepState, CorStepContext>
    {
        public bool ShouldStepThrough(CorAfterStepState state)
        {
            // A state without a method specification is never stepped through.
            var declaringType = state.MethodInfo?.OwnerType;
            if (declaringType == null)
                return false;

            if (declaringType.FullName == "System.Runtime.CompilerServices.AsyncValueTaskMethodBuilder" ||
                declaringType.GetGenericTypeDefinition().FullName == "System.Runtime.CompilerServices.AsyncValueTaskMethodBuilder`1")
            {
                return true;
            }

            return false;
        }
    }
}
