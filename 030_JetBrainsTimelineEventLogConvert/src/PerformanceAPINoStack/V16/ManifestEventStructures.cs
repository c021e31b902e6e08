/*
 * Declares thread-naming, API-version and fiber events for the no-stack form of the performance
 * API. The APIVersion struct comes before the enum, which C# allows because the order of type
 * declarations does not matter.
 */
namespace JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.PerformanceAPINoStack.V16
{
  using System.Runtime.InteropServices;

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct APIVersionOpcodeId2
  {
    /// <summary>
    /// Version numbers are signed ints, unlike the unsigned fiber IDs beside them.
    /// </summary>
    public int MajorVersion;
    public int MinorVersion;
  }

  public enum EventId : byte
  {
    StackWalk = 0,
    SetThreadNameOpcodeId1 = 1,
    APIVersionOpcodeId2 = 2,
    SetThreadNameNOpcodeId3 = 3,
    RegisterFiberOpcodeId4 = 4,
    UnregisterFiberOpcodeId5 = 5,
    FiberSwitchOutOpcodeId6 = 6,
    FiberSwitchInOpcodeId7 = 7
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct FiberSwitchInOpcodeId7
  {
    public ulong FiberID;
  }

  /// <summary>
  /// Switching out records both the current and the new fiber, while switching in records a single
  /// FiberID.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct FiberSwitchOutOpcodeId6
  {
    public ulong CurrentFiberID;
    public ulong NewFiberID;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct RegisterFiberOpcodeId4
  {
    public ulong FiberID;
  }

  /// <summary>
  /// ThreadID is a signed int after the name, and this N form adds a ushort NameLength before the
  /// name.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct SetThreadNameNOpcodeId3
  {
    public ushort NameLength;
    public string Name;
    public int ThreadID;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct SetThreadNameOpcodeId1
  {
    public string Name;
    public int ThreadID;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct UnregisterFiberOpcodeId5
  {
    public ulong FiberID;
  }
}
