/*
 * Builds debuggee values from DispatchProxy objects that answer by member name, then checks the
 * decorators that read async machinery through them. The cases are a ValueTask taking its task's
 * state, an async-void builder reaching its inner builder's task, a thread blocked in a
 * ManualResetEventSlim wait linked to the task tied to that event, and MoveNext frames yielding
 * numbered async frames. Object gives each value a fresh id and filters its named fields through
 * the caller's predicate, so decorators find fields by name without real metadata.
 */
using System;
using System.Linq;
using System.Threading;
using Mono.Debugging.Async;
using Mono.Debugging.Async.Graph;
using Mono.Debugging.Async.Graph.Fillers.Frames;
using Mono.Debugging.Async.Graph.Fillers.Frames.Processors;
using Mono.Debugging.Async.Graph.Nodes;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.CallStacks.Async;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.MetadataLite.API;
using static Mono.Debugging.Tests.ILCodeInterpreterTests;

namespace Mono.Debugging.Tests
{
  /// <summary>Async state machines, builders, tasks and waits read from values of the debuggee, played by fakes.</summary>
  public class AsyncTests
  {
    /// <summary>
    /// Shared by all tests and only incremented, so every object made by Object gets a distinct
    /// UniqueId.
    /// </summary>
    private static long ourLastId;

    /// <summary>A reference whose value has the given role.</summary>
    private static IFieldValueReference<object> Ref(object role) =>
      Answers.Create<IFieldValueReference<object>>(name => name == "GetPrimaryRole" ? role : null);

    /// <summary>An object of the given type whose instance fields hold values of the given roles.</summary>
    private static IObjectValueRole<object> Object(string typeName, params (string Name, object Role)[] fields)
    {
      var id = ++ourLastId;
      IMetadataTypeLite type = null;
      // The type answers GetGenericTypeDefinition with itself; the lambda captures the variable,
      // which is why it is declared before it is assigned.
      type = Answers.Create<IMetadataTypeLite>(name => name == "get_FullName" ? typeName : name == "GetGenericTypeDefinition" ? type : null);
      // GetInstanceFieldReferences receives a predicate over field metadata as its first argument.
      // Each given field is offered to it as metadata answering only its name, and each match
      // becomes a reference whose primary role is that field's role.
      return Answers.Create<IObjectValueRole<object>>((name, args) => name switch
      {
        "get_UniqueId" => id,
        "get_Type" => type,
        "GetInstanceFieldReferences" => fields
          .Where(field => ((Func<IMetadataFieldLite, bool>) args[0])(Answers.Create<IMetadataFieldLite>(member => member == "get_Name" ? field.Name : null)))
          .Select(field => Ref(field.Role)).ToArray(),
        _ => null
      });
    }

    private static TaskDecorator<object> Task(params (string Name, object Role)[] fields) =>
      new TaskDecorator<object>(Object("System.Threading.Tasks.Task", fields), null);

    private static IPrimitiveValueRole Primitive(object value) =>
      Answers.Create<IPrimitiveValueRole>(name => name == "GetPrimitive" ? value : null);

    [Fact]
    public void AValueTaskGivesTheStateOfTheTaskItWraps()
    {
      var task = Task(("m_stateFlags", Primitive((int) TaskStateFlags.RanToCompletion)));
      // The ValueTask's _obj field holds the task decorator itself, so the ValueTask's state has
      // to come from that task's m_stateFlags.
      var valueTask = new TaskDecorator<object>(Object("System.Threading.Tasks.ValueTask`1", ("_obj", task)), null);

      Assert.Equal(TaskStateFlags.RanToCompletion, valueTask.GetState());
    }

    [Fact]
    public void AnAsyncVoidBuilderGivesTheTaskOfItsInnerNonGenericBuilder()
    {
      var task = Task();
      var inner = new AsyncTaskMethodBuilderDecorator<object>(Object("System.Runtime.CompilerServices.AsyncTaskMethodBuilder", ("m_task", task)));
      var builder = new AsyncVoidMethodBuilderDecorator<object>(Object("System.Runtime.CompilerServices.AsyncVoidMethodBuilder", ("_builder", inner)));

      // Same, not Equal: the builder must hand back the very decorator placed in the inner
      // builder's m_task.
      Assert.Same(task, builder.GetTask());
    }

    private class EventWait : ManualResetEventSlimWaitProcessor<object, object, object>
    {
      public EventWait(IDebuggerSession session) : base(session)
      {
      }

      /// <summary>
      /// Every frame counts as an event wait, so the test exercises only how the processor links
      /// threads to tasks.
      /// </summary>
      protected override bool IsManualResetEventSlimWait(IStackFrame<object> stackFrame) => true;
    }

    private class FramesProcessors : StackFramesProcessorManager<object, object, object>
    {
      public FramesProcessors(params IStackFramesProcessor<object, object, object>[] processors) : base(processors)
      {
      }
    }

    [Fact]
    public void AThreadBlockedInAnEventWaitWaitsForTheTasksThatWaitOnTheEvent()
    {
      var thread = Answers.Create<IThread<object>>(name => name == "get_Id" ? 1L : null);
      var callStack = Answers.Create<ICallStack>(name => name == "get_Thread" ? thread : null);
      var mres = new ManualResetEventSlimDecorator<object>(Object("System.Threading.ManualResetEventSlim"));
      // Frame 0 of thread 1, whose this value refers to the event decorator, which tells the
      // processor which event the thread is blocked on.
      var frame = Answers.Create<IStackFrame<object>>(name => name switch
      {
        "get_Index" => 0,
        "get_CallStack" => callStack,
        "GetThis" => Answers.Create<IValue<object>>(member => member == "get_ValueReference" ? Ref(mres) : null),
        _ => null
      });
      var stacks = new[] { new CallStack(1, new IStackFrame[] { frame }) };
      var task = Task(("m_stateFlags", Primitive(0)));
      // No tasks are passed in; the task reaches the graph only through SynchronousWait, which
      // ties it to the event before the processors fill the graph.
      var graph = new AsyncGraphBuilder<object, object>(Array.Empty<TaskDecorator<object>>(), stacks);
      graph.SynchronousWait(mres, task);

      new FramesProcessors(new EventWait(Answers.Create<IDebuggerSession>(_ => null)))
        .Fill(graph, stacks, Array.Empty<TaskDecorator<object>>(), null, CancellationToken.None);

      // The one call stack must give exactly one thread node, and that node's single synchronous
      // wait must be the node of the task tied to the event.
      var waiting = graph.GetNodes().OfType<ThreadNode<object>>().Single();
      Assert.Same(task, ((TaskNode<object>) waiting.WaitsSynchronously().Single()).Task);
    }

    private class MoveNextFrames : AsyncFramesProviderBase<object, object>
    {
      public MoveNextFrames() : base(JetBrains.Util.Logging.Logger.GetLogger<MoveNextFrames>())
      {
        Session = Answers.Create<IDebuggerSessionInternal>(_ => null);
        FrameServices = Answers.Create<IStackFrameServicesFacade<object>>(name => name == "get_Session" ? Session : null);
      }

      protected override bool IsFrameMoveNextMethod(IStackFrame<object> frame) => true;
    }

    /// <summary>A MoveNext frame whose state machine's task is awaited by one more state machine.</summary>
    private static IStackFrame<object> MoveNextFrame()
    {
      // Each state machine's builder holds a task whose m_continuationObject is the argument; this
      // is how one machine's task points at whatever awaits it.
      AsyncStateMachineDecorator<object> StateMachine(object continuation) =>
        new AsyncStateMachineDecorator<object>(Object("Program+<Run>d__0", ("<>t__builder",
          new AsyncTaskMethodBuilder1Decorator<object>(Object("System.Runtime.CompilerServices.AsyncTaskMethodBuilder`1",
            ("m_task", Task(("m_continuationObject", continuation))))))));

      var awaiting = StateMachine(null);
      var box = new AsyncStateMachineBoxDecorator<object>(Object("System.Runtime.CompilerServices.AsyncTaskMethodBuilder`1+AsyncStateMachineBox`1", ("StateMachine", awaiting)), null);
      // The frame's this is a second state machine whose task continues into the box wrapping the
      // first, so walking from the frame reaches one awaiting machine.
      var adapter = Answers.Create<IFramePhysicalAdapter<object>>(name => name == "GetThis" ? Ref(StateMachine(box)) : null);
      return Answers.Create<IStackFrame<object>>(name => name == "get_PhysicalAdapter" ? adapter : null);
    }

    [Fact]
    public void AsyncFramesOfDifferentMoveNextFramesHaveTheirOwnIndices()
    {
      var frames = new MoveNextFrames().GetAsyncFrames(new[] { MoveNextFrame(), MoveNextFrame() }, Array.Empty<IStackFrame<object>>(), CancellationToken.None);

      // Each frame contributes one async frame, and numbering carries on from the first frame to
      // the second, giving 2 and 3 instead of repeating an index.
      Assert.Equal(new[] { 2, 3 }, frames.Select(frame => frame.Index));
    }
  }
}
