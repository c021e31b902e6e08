/*
 * Bundles the services a typed stack frame draws on: the properties and values provider selectors,
 * the physical adapter factory, the async frames provider and the internal debugger session.
 */
using Mono.Debugging.Backend.CallStacks.Async;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Client;

namespace Mono.Debugging.Backend.CallStacks
{
    public interface IStackFrameServicesFacade<TFrame>
    {
        IStackFramePropertiesProviders<TFrame> FramePropertiesProviders { get; }
        IStackFrameValuesProviders<TFrame> ValuesProviders { get; }
        IFramePhysicalAdapterFactory<TFrame> PhysicalAdapterFactory { get; }

        IAsyncFramesProvider<TFrame> AsyncFramesProvider { get; }
        IDebuggerSessionInternal Session { get; }
    }
}
