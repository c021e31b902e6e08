namespace Mono.Debugging.Soft.Packets.Commands
{
  /// <summary>Commands of the virtual machine command set.</summary>
  public enum CmdVirtualMachine : byte
  {
    Version = 1,
    Exit = 5,
    InvokeMethod = 7
  }
}
