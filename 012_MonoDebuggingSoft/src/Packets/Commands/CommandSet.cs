namespace Mono.Debugging.Soft.Packets.Commands
{
  /// <summary>The command sets of the soft-debugger protocol, as their byte values go on the wire.</summary>
  public enum CommandSet : byte
  {
    VirtualMachine = 1,
    EventRequest = 15,
    Assembly = 21,
    Event = 64
  }
}
