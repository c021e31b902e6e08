/*
 * Node for one thread in the wait graph. Two thread nodes are equal when they have the same
 * runtime type and their threads share an Id, and the builder also keys thread nodes by that Id,
 * so each thread gets a single node.
 */
using Mono.Debugging.Backend.Threads;

namespace Mono.Debugging.Async.Graph.Nodes
{
  internal class ThreadNode<TThread> : AsyncGraphNode, IThreadNode<TThread>
  {
    public ThreadNode(IThread<TThread> thread)
    {
      Thread = thread;
    }

    public IThread<TThread> Thread { get; }

    protected bool Equals(ThreadNode<TThread> other)
    {
      return Thread.Id == other.Thread.Id;
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj))
      {
        return false;
      }

      if (ReferenceEquals(this, obj))
      {
        return true;
      }

      if (obj.GetType() != GetType())
      {
        return false;
      }

      return Equals((ThreadNode<TThread>)obj);
    }

    public override int GetHashCode()
    {
      return Thread?.GetHashCode() ?? 0;
    }
  }
}
