/*
 * Builds the async wait graph for one set of call stacks and tasks. A new AsyncGraphBuilder is
 * seeded with the unfinished tasks, then each injected filler runs in enumeration order against
 * that same builder, so later fillers see the nodes, edges and thread assignments made by earlier
 * ones. The result is the builder's node snapshot, and Create passes options and the cancellation
 * token straight to the fillers.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Async.Graph.Fillers;
using Mono.Debugging.Async.Graph.Nodes;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using System.Threading;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;

namespace Mono.Debugging.Async.Graph
{
  [DebuggerSessionComponent]
  public class AsyncGraphCreator<TValue, TThread, TFrame> : IAsyncGraphCreator<TValue>
    where TValue : class
  {
    private IEnumerable<IAsyncGraphFiller<TValue, TThread>> myAsyncGraphFillers;

    public AsyncGraphCreator([NotNull, ItemNotNull] IEnumerable<IAsyncGraphFiller<TValue, TThread>> asyncGraphFillers)
    {
      myAsyncGraphFillers = asyncGraphFillers;
    }

    public IReadOnlyCollection<IAsyncGraphNode> Create(
      IReadOnlyCollection<CallStack> callStacks,
      IReadOnlyCollection<TaskDecorator<TValue>> tasks,
      IValueFetchOptions options,
      CancellationToken cancellationToken)
    {
      var graphBuilder = new AsyncGraphBuilder<TValue, TThread>(tasks, callStacks);

      foreach (var asyncGraphFiller in myAsyncGraphFillers)
      {
        asyncGraphFiller.Fill(graphBuilder, callStacks, tasks, options, cancellationToken);
      }

      return graphBuilder.GetNodes();
    }
  }
}
