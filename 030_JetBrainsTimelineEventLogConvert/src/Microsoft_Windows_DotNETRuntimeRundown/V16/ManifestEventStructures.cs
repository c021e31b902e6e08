/*
 * Declares codes and payload structs for the rundown form of the method events: two IL-to-native
 * map versions and a verbose method record. The map structs copy the field order of the runtime
 * provider's ILToNativeMap structs, and V1 again adds ILVersionID at the end. StackWalk and codes
 * 4 and 5 have no struct here.
 */
namespace JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Windows_DotNETRuntimeRundown.V16
{
  using System.Runtime.InteropServices;

  /// <summary>
  /// Values run from 0 to 5, and each matches the Id number in its name.
  /// </summary>
  public enum EventId : byte
  {
    StackWalk = 0,
    CLRMethodRundownMethodDCStartVerboseId3 = 3,
    CLRMethodRundownDCStartCompleteId4V1 = 4,
    CLRMethodRundownDCStartInitId5V1 = 5,
    CLRMethodRundownMethodDCStartILToNativeMapId1 = 1,
    CLRMethodRundownMethodDCStartILToNativeMapId2V1 = 2
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct CLRMethodRundownMethodDCStartILToNativeMapId1
  {
    public ulong MethodID;
    public ulong ReJITID;
    public byte MethodExtent;
    public ushort CountOfMapEntries;
    public uint[] ILOffsets;
    public uint[] NativeOffsets;
    public ushort ClrInstanceID;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct CLRMethodRundownMethodDCStartILToNativeMapId2V1
  {
    public ulong MethodID;
    public ulong ReJITID;
    public byte MethodExtent;
    public ushort CountOfMapEntries;
    public uint[] ILOffsets;
    public uint[] NativeOffsets;
    public ushort ClrInstanceID;
    public ulong ILVersionID;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct CLRMethodRundownMethodDCStartVerboseId3
  {
    public ulong MethodID;
    public ulong ModuleID;
  }
}
