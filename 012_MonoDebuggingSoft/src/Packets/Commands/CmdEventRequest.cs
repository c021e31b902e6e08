namespace Mono.Debugging.Soft.Packets.Commands
{
  /// <summary>Commands of the event request command set.</summary>
  public enum CmdEventRequest : byte
  {
    Set = 1
  }
}
