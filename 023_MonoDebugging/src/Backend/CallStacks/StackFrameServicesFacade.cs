/*
 * Has no logic of its own: each service is a settable property marked Injected, and frames reach
 * all of them through this one object.
 */
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks.Async;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Client;

namespace Mono.Debugging.Backend.CallStacks
{
    /// <summary>The session's frame services in one object, for the frames of its call stacks.</summary>
    [DebuggerSessionComponent]
    public class StackFrameServicesFacade<TFrame> : IStackFrameServicesFacade<TFrame>
    {
        [Injected] public IStackFramePropertiesProviders<TFrame> FramePropertiesProviders { get; protected internal set; }

        [Injected] public IStackFrameValuesProviders<TFrame> ValuesProviders { get; protected internal set; }

        [Injected] public IFramePhysicalAdapterFactory<TFrame> PhysicalAdapterFactory { get; protected internal set; }

        /// <summary>
        /// CallStack reads a null value here as no async frames.
        /// </summary>
        [Injected] public IAsyncFramesProvider<TFrame> AsyncFramesProvider { get; protected internal set; }

        [Injected] public IDebuggerSessionInternal Session { get; protected internal set; }
    }
}
