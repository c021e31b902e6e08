/*
 * Registers the generic thread node processor for CorDebuggerType sessions with ICorThread as the
 * thread type. It only forwards the frames filterer to the base class.
 */
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Client.TasksView;
using Mono.Debugging.Client.TasksView.Processors;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32.TasksView;

// ReSharper disable once InconsistentlySynchronizedField
[DebuggerSessionComponent(typeof(CorDebuggerType))]
public class CorThreadNodeProcessor : ThreadNodeProcessor<ICorThread>
{
  public CorThreadNodeProcessor(FramesFilterer framesFilterer) : base(framesFilterer)
  {
  }
}
