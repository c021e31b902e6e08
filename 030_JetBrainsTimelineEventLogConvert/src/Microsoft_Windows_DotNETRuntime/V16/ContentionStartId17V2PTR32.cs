namespace JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Windows_DotNETRuntime.V16
{
  using System.Runtime.InteropServices;

  /// <summary>
  /// ContentionStartId17V2 as a 32-bit process writes it: its pointers are 4 bytes wide.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct ContentionStartId17V2PTR32
  {
    public uint AssociatedObjectID;
    public uint LockOwnerThreadID;

    public static ContentionStartId17V2 ToPTR64(ContentionStartId17V2PTR32 value) =>
      new ContentionStartId17V2 { AssociatedObjectID = value.AssociatedObjectID, LockOwnerThreadID = value.LockOwnerThreadID };
  }
}
