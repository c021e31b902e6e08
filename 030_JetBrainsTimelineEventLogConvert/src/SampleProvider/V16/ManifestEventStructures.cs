/*
 * Declares the sample events' codes. Only ThreadSampleWithTypeId4 has a payload, a single byte
 * SampleType; the thread start, stop and plain sample codes have none here.
 */
namespace JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.SampleProvider.V16
{
  using System.Runtime.InteropServices;

  public enum EventId : byte
  {
    StackWalk = 0,
    ThreadStartId1 = 1,
    ThreadStopId2 = 2,
    ThreadSampleId3 = 3,
    ThreadSampleWithTypeId4 = 4
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct ThreadSampleWithTypeId4
  {
    public byte SampleType;
  }
}
