/*
 * Creates the physical adapter and the call stack for a backend thread; neither result is null.
 */
using JetBrains.Annotations;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Backend.Threads
{
    public interface IThreadShimsFactory<in TThread>
    {
        [NotNull] IThreadPhysicalAdapter CreatePhysicalAdapter(IThread<TThread> thread);

        [NotNull] ICallStack CreateCallStack(IThread<TThread> thread);
    }
}
