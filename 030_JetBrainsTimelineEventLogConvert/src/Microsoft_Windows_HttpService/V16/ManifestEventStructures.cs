/*
 * Declares codes and payloads for three request events. Each payload has a ulong RequestId in
 * first position, followed by one string: the URL for delivery and the verb for both response
 * events.
 */
namespace JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Windows_HttpService.V16
{
  using System.Runtime.InteropServices;

  public enum EventId : byte
  {
    StackWalk = 0,
    DeliverId1 = 1,
    RecvRespId2 = 2,
    FastRespId3 = 3
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct DeliverId1
  {
    public ulong RequestId;
    public string Url;
  }

  /// <summary>
  /// FastRespId3 and RecvRespId2 have identical layouts.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct FastRespId3
  {
    public ulong RequestId;
    public string Verb;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct RecvRespId2
  {
    public ulong RequestId;
    public string Verb;
  }
}
