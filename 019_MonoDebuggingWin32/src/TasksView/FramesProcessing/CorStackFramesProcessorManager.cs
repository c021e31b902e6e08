/*
 * Binds the generic stack frames processor manager to CorDebug types. It receives the injected
 * collection of frames processors for ICorValue, ICorThread and ICorFrame and leaves all work to
 * the base class.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Async.Graph.Fillers.Frames;
using Mono.Debugging.Async.Graph.Fillers.Frames.Processors;
using Mono.Debugging.Autofac;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32.TasksView.FramesProcessing;

[DebuggerSessionComponent(typeof(CorDebuggerType))]
public class CorStackFramesProcessorManager : StackFramesProcessorManager<ICorValue, ICorThread, ICorFrame>
{
  public CorStackFramesProcessorManager([NotNull] IEnumerable<IStackFramesProcessor<ICorValue, ICorThread, ICorFrame>> framesProcessors) 
    : base(framesProcessors)
  {
  }
}
