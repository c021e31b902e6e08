/*
 * Byte flags for kinds of queued task: RuntimeEvent is 1, UserRequest is 2 and All is 3.
 */
using System;

namespace Mono.Debugging.Threading
{
  [Flags]
  // ReSharper disable once InconsistentNaming
  public enum QueuedDebuggerTaskType : byte
  {
    RuntimeEvent = 1 << 0,
    UserRequest  = 1 << 1,
    All          = RuntimeEvent | UserRequest
  }
}
