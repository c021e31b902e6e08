// Addition to the soft debugger client library's ThreadMirror: its frames asked for with a blocking request, as Debian's build hands the frames reply to a delegate's BeginInvoke, which .NET doesn't run.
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
  }
}
