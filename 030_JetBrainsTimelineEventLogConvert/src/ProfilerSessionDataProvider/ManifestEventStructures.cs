/*
 * Declares the codes and payloads for session bookkeeping events: start, interruption, stop,
 * thread, log, lost-event and provider-in-use records. Unlike the other providers shown, this
 * namespace has no version suffix. Each versioned event (Id11V1, Id12V1, Id13V1, Id14V1) adds
 * fields at the end of its base struct's list, so a base payload is a prefix of its V1 form.
 * StackWalk and codes 15 to 27 have no struct here.
 */
namespace JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.ProfilerSessionDataProvider
{
  using System.Runtime.InteropServices;

  /// <summary>
  /// Values run from 0 to 27 with no gaps or repeats; the members from 15 to 27 have no Id number
  /// in their names.
  /// </summary>
  public enum EventId : byte
  {
    StackWalk = 0,
    SessionStartId1 = 1,
    SessionStartId11V1 = 11,
    SessionInterruptedId2 = 2,
    SessionInterruptedId13V1 = 13,
    SessionStopId3 = 3,
    SessionStopId12V1 = 12,
    MainThreadId4 = 4,
    ThreadNameId5 = 5,
    ThreadRootId6 = 6,
    LogReportId7 = 7,
    LogReportId14V1 = 14,
    LostEventsBeginId8 = 8,
    LostEventsEndId9 = 9,
    ProviderInUseId10 = 10,
    SessionOptions = 15,
    SessionStartInfo = 16,
    SessionMetadataTelemetryV3 = 17,
    SessionMetadataTelemetryProcessCommandLineV1 = 18,
    SessionMetadataTelemetryDeviceCharacteristicsV1 = 19,
    // Service events that carry no payload the readers use.
    ProfilerSessionStartIdV0 = 20,
    ProfilerSessionStopId = 21,
    ProfilerMainThreadId = 22,
    ProfilerDecimalFrequency = 23,
    ProfilerConsoleTimelineMarker = 24,
    ProfilerTriggerWindowTimelineMarker = 25,
    ProfilerCheckInstancesTimelineMarker = 26,
    ProfilerMonotonicFrequency = 27
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct LogReportId14V1
  {
    public byte Severity;
    public string Message;
    public uint ErrorCode;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct LogReportId7
  {
    public byte Severity;
    public string Message;
  }

  /// <summary>
  /// The begin and end lost-events payloads have the same layout: a ulong Number, the session name
  /// and a ulong Tick.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct LostEventsBeginId8
  {
    public ulong Number;
    public string SessionName;
    public ulong Tick;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct LostEventsEndId9
  {
    public ulong Number;
    public string SessionName;
    public ulong Tick;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct MainThreadId4
  {
    public uint ThreadId;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct ProviderInUseId10
  {
    public string ProviderName;
    public uint ProcessId;
    public string SessionName;
    public string ProcessName;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct SessionInterruptedId13V1
  {
    public string SessionName;
    public uint ProcessId;
    public string ProcessName;
    public uint InterruptReason;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct SessionInterruptedId2
  {
    public string SessionName;
    public uint ProcessId;
    public string ProcessName;
  }

  /// <summary>
  /// Pack = 1 puts TimerResolution at offset 4, right after the uint ProcessId, instead of at an
  /// 8-aligned offset 8, and puts Tick at offset 12.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct SessionStartId1
  {
    public uint ProcessId;
    public ulong TimerResolution;
    public ulong Tick;
  }

  /// <summary>
  /// V1 adds the wall-clock parts as seven ushort fields in year-to-millisecond order after the Id1
  /// fields, followed by a uint IsEventsOrdered.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct SessionStartId11V1
  {
    public uint ProcessId;
    public ulong TimerResolution;
    public ulong Tick;
    public ushort Year;
    public ushort Month;
    public ushort Day;
    public ushort Hour;
    public ushort Minute;
    public ushort Second;
    public ushort Millisecond;
    public uint IsEventsOrdered;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct SessionStopId12V1
  {
    public ulong Tick;
    public uint StopReason;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct SessionStopId3
  {
    public ulong Tick;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct ThreadNameId5
  {
    public string Name;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct ThreadRootId6
  {
    /// <summary>
    /// With no padding, the ulong TimeStamp starts at offset 4, right after the uint Key.
    /// </summary>
    public uint Key;
    public ulong TimeStamp;
  }
}
