// Addition to the soft debugger client library's ThreadMirror: its frames asked for, and its top frame moved, with blocking requests, as Debian's build hands the frames reply to a delegate's BeginInvoke, which .NET doesn't run.
using System;
using System.Collections.Generic;

namespace Mono.Debugger.Soft
{
  public static class ThreadMirrorAdditions
  {
    private const int ThreadCommandSet = 11, GetFrameInfoCommand = 1;

    /// <summary>The thread's managed frames, innermost first, while the runtime is suspended; native transitions are left out.</summary>
    public static StackFrame[] GetFramesDirectly(this ThreadMirror thread)
    {
      var vm = thread.VirtualMachine;
      var reply = new DirectRequest(vm, ThreadCommandSet, GetFrameInfoCommand, thread.Id, 0, -1);
      var flagsType = typeof(StackFrame).Assembly.GetType("Mono.Debugger.Soft.StackFrameFlags");
      var getMethod = typeof(VirtualMachine).GetMethod("GetMethod", DirectRequest.Internal, new[] { typeof(long) });
      var frames = new List<StackFrame>();
      var count = reply.ReadInt();
      for (var i = 0; i < count; i++)
      {
        long id = reply.ReadInt();
        var method = getMethod.Invoke(vm, new object[] { reply.ReadId() });
        var ilOffset = reply.ReadInt();
        var flags = Enum.ToObject(flagsType, reply.ReadByte());
        var frame = (StackFrame) Activator.CreateInstance(typeof(StackFrame), DirectRequest.Internal, null, new[] { vm, id, thread, method, ilOffset, flags }, null);
        if (!frame.IsNativeTransition)
          frames.Add(frame);
      }
      return frames.ToArray();
    }

    /// <summary>
    /// Moves the thread's top frame to the location, as SetIP does without fetching the frames again (Debian's build
    /// asks for them with a delegate's BeginInvoke, which .NET doesn't run): the next frames are read afresh.
    /// </summary>
    public static void SetIPDirectly(this ThreadMirror thread, Location location)
    {
      var connection = typeof(VirtualMachine).GetField("conn", DirectRequest.Internal).GetValue(thread.VirtualMachine);
      connection.GetType().GetMethod("Thread_SetIP", DirectRequest.Internal).Invoke(connection, new object[] { thread.Id, location.Method.Id, (long) location.ILOffset });
      typeof(ThreadMirror).GetMethod("InvalidateFrames", DirectRequest.Internal).Invoke(thread, null);
    }
  }
}
