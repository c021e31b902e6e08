/*
 * Graph node exposing the backend thread it stands for, covariant in TThread.
 */
using Mono.Debugging.Backend.Threads;

namespace Mono.Debugging.Async.Graph.Nodes
{
    public interface IThreadNode<out TThread> : IAsyncGraphNode
    {
        IThread<TThread> Thread { get; }
    }
}
