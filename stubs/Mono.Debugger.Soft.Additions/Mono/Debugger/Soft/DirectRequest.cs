// Blocking requests on the soft debugger client library's connection, for the replies Debian's build hands to a delegate's BeginInvoke, which .NET doesn't run.
using System;
using System.Reflection;

namespace Mono.Debugger.Soft
{
  internal sealed class DirectRequest
  {
    internal const BindingFlags Internal = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
    private static readonly Type ourConnectionType = typeof(VirtualMachine).Assembly.GetType("Mono.Debugger.Soft.Connection");
    private static readonly Type ourWriterType = ourConnectionType.GetNestedType("PacketWriter", BindingFlags.NonPublic);
    private static readonly Type ourCommandSetType = ourConnectionType.GetNestedType("CommandSet", BindingFlags.NonPublic);
    private readonly object myReader;

    /// <summary>Sends the command with its arguments (ids as long, others as int) and waits for its reply.</summary>
    public DirectRequest(VirtualMachine vm, int commandSet, int command, params object[] arguments)
    {
      var writer = Activator.CreateInstance(ourWriterType, true);
      foreach (var argument in arguments)
        Call(writer, argument is long ? "WriteId" : "WriteInt", argument);
      var connection = typeof(VirtualMachine).GetField("conn", Internal).GetValue(vm);
      myReader = ourConnectionType.GetMethod("SendReceive", Internal, new[] { ourCommandSetType, typeof(int), ourWriterType })
        .Invoke(connection, new[] { Enum.ToObject(ourCommandSetType, commandSet), command, writer });
    }

    public int ReadInt() => (int) Call(myReader, "ReadInt");

    public long ReadId() => (long) Call(myReader, "ReadId");

    public int ReadByte() => (int) Call(myReader, "ReadByte");

    private static object Call(object target, string name, params object[] args) =>
      target.GetType().GetMethod(name, Internal, Array.ConvertAll(args, arg => arg.GetType())).Invoke(target, args);
  }
}
