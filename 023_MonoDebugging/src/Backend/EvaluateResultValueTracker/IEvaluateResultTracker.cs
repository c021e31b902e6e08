/*
 * Records an evaluated value for a stack frame, along with how many synthetics the call created
 * and the fetch options used.
 */
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Backend.EvaluateResultValueTracker
{
    public interface IEvaluateResultTracker
    {
        void Track(IStackFrame stackFrame, IValue valueEntity, int createdSyntheticsWithinCall,
            IValueFetchOptions valueFetchOptions);
    }
}
