/*
 * Formats a value as a string for a stack frame, and reports through out parameters whether an
 * error occurred and how many synthetics were created.
 */
using System.Threading;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Backend.SyntheticVariable
{
    public interface IImmediateFormatter
    {
        string Format(IValue value, IStackFrame stackFrame, IPresentationOptions options,
            CancellationToken cancellationToken, out bool error, out int createdSyntheticCount);
    }
}
