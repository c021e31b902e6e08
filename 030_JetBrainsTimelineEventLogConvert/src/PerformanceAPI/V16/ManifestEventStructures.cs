/*
 * Declares codes and payloads for instrumentation range events. Start events come in plain, wide,
 * color and length-prefixed (N) forms. Wide and narrow variants share the same C# layout because
 * both hold plain string fields, and InstrumentationEndOpcodeId2 has no payload struct.
 */
namespace JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.PerformanceAPI.V16
{
  using System.Runtime.InteropServices;

  public enum EventId : byte
  {
    StackWalk = 0,
    InstrumentationStartOpcodeId1 = 1,
    InstrumentationEndOpcodeId2 = 2,
    InstrumentationStartWideOpcodeId3 = 3,
    InstrumentationStartColorOpcodeId4 = 4,
    InstrumentationStartColorWideOpcodeId5 = 5,
    InstrumentationStartColorNOpcodeId6 = 6,
    InstrumentationStartColorWideNOpcodeId7 = 7
  }

  /// <summary>
  /// The N forms put an explicit ushort length before each string, and Color is a uint after both
  /// strings.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct InstrumentationStartColorNOpcodeId6
  {
    public ushort NameLength;
    public string Name;
    public ushort ContextLength;
    public string Context;
    public uint Color;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct InstrumentationStartColorOpcodeId4
  {
    public string Name;
    public string Context;
    public uint Color;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct InstrumentationStartColorWideNOpcodeId7
  {
    public ushort NameLength;
    public string Name;
    public ushort ContextLength;
    public string Context;
    public uint Color;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct InstrumentationStartColorWideOpcodeId5
  {
    public string Name;
    public string Context;
    public uint Color;
  }

  /// <summary>
  /// The plain start holds only Name and Context; the color forms add Color after them.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct InstrumentationStartOpcodeId1
  {
    public string Name;
    public string Context;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct InstrumentationStartWideOpcodeId3
  {
    public string Name;
    public string Context;
  }
}
