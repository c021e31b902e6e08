namespace Mono.Debugging.Soft.Packets.Events
{
  /// <summary>The kinds of runtime events, as their byte values go on the wire.</summary>
  public enum EventType : byte
  {
    VMDEATH = 1,
    Step = 11
  }
}
