using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Backend.CallStacks
{
    /// <summary>
    /// Frame contract that also exposes the runtime-level adapter used inside the session.
    /// </summary>
    public interface IStackFrameInternal : IStackFrame, IDebuggerHierarchyObject, IPersistentTagOwner
    {
        /// <summary>
        /// Debugger session internal, do not expose it to frontends since it may break at any moment
        /// </summary>
        IFramePhysicalAdapter PhysicalAdapter { get; }
    }
}
