namespace Mono.Debugging.Soft.Packets.Commands
{
  /// <summary>Commands of the assembly command set.</summary>
  public enum CmdAssembly : byte
  {
    GetLocation = 1,
    GetMetadataBlob = 8
  }
}
