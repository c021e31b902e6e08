/*
 * Declares two text events whose payloads are a single string each. The A and W structs are
 * identical, so only the code tells them apart.
 */
namespace JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.OdbcProvider.V16
{
  using System.Runtime.InteropServices;

  public enum EventId : byte
  {
    StackWalk = 0,
    TextAId1 = 1,
    TextWId2 = 2
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct TextAId1
  {
    public string msgStr;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct TextWId2
  {
    public string msgStr;
  }
}
