// Addition to the soft debugger client library's ThreadMirror: its frames asked for with a blocking request, as Debian's build hands the frames reply to a delegate's BeginInvoke, which .NET doesn't run.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Mono.Debugger.Soft
{
  public static class ThreadMirrorAdditions
  {
    private const BindingFlags Internal = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
    private const int ThreadCommandSet = 11, GetFrameInfoCommand = 1;
    private static readonly Type ourConnectionType = typeof(VirtualMachine).Assembly.GetType("Mono.Debugger.Soft.Connection");
    private static readonly Type ourWriterType = ourConnectionType.GetNestedType("PacketWriter", BindingFlags.NonPublic);
    private static readonly Type ourReaderType = ourConnectionType.GetNestedType("PacketReader", BindingFlags.NonPublic);
    private static readonly Type ourCommandSetType = ourConnectionType.GetNestedType("CommandSet", BindingFlags.NonPublic);

    /// <summary>The thread's managed frames, innermost first, while the runtime is suspended; native transitions are left out.</summary>
    public static StackFrame[] GetFramesDirectly(this ThreadMirror thread)
    {
      var vm = thread.VirtualMachine;
      var writer = Activator.CreateInstance(ourWriterType, true);
      Call(writer, "WriteId", thread.Id);
      Call(writer, "WriteInt", 0);
      Call(writer, "WriteInt", -1);
      var connection = typeof(VirtualMachine).GetField("conn", Internal).GetValue(vm);
      var reader = ourConnectionType.GetMethod("SendReceive", Internal, new[] { ourCommandSetType, typeof(int), ourWriterType })
        .Invoke(connection, new[] { Enum.ToObject(ourCommandSetType, ThreadCommandSet), GetFrameInfoCommand, writer });
      var frames = new List<StackFrame>();
      var count = (int) Call(reader, "ReadInt");
      for (var i = 0; i < count; i++)
      {
        var id = (long) (int) Call(reader, "ReadInt");
        var method = (MethodMirror) typeof(VirtualMachine).GetMethod("GetMethod", Internal, new[] { typeof(long) }).Invoke(vm, new object[] { (long) Call(reader, "ReadId") });
        var ilOffset = (int) Call(reader, "ReadInt");
        var flags = Enum.ToObject(typeof(StackFrame).Assembly.GetType("Mono.Debugger.Soft.StackFrameFlags"), (int) Call(reader, "ReadByte"));
        var frame = (StackFrame) Activator.CreateInstance(typeof(StackFrame), Internal, null, new object[] { vm, id, thread, method, ilOffset, flags }, null);
        if (!frame.IsNativeTransition)
          frames.Add(frame);
      }
      return frames.ToArray();
    }

    private static object Call(object target, string name, params object[] args) =>
      target.GetType().GetMethod(name, Internal, Array.ConvertAll(args, arg => arg.GetType())).Invoke(target, args);
  }
}
