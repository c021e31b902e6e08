/*
 * Checks that recorded IL frame snapshots are equal only when both method token and IL offset
 * match, and that none equals a native frame snapshot built from the same numbers.
 */
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Snapshot;

namespace Mono.Debugging.Win32.Tests
{
  public class SnapshotTests
  {
    /// <summary>
    /// Builds an exact-mapped IL frame with empty collections and nulls elsewhere, so that only the
    /// token and the offset vary between frames.
    /// </summary>
    private static CorIlFrameSnapshotInfo IlFrame(uint token, uint ip) =>
      new(new IpAndMappingResult(ip, CorDebugMappingResult.MappingResult_Exact), [], [], null, null, token,
        ICorDebugFrameEx.CorFrameType.ILFrame, true);

    [Fact]
    public void RecordedFramesAreEqualByFunctionAndPlaceOnly()
    {
      Assert.True(IlFrame(0x06000001, 12).Equals(IlFrame(0x06000001, 12)));
      Assert.False(IlFrame(0x06000001, 12).Equals(IlFrame(0x06000001, 14)));
      Assert.False(IlFrame(0x06000001, 12).Equals(IlFrame(0x06000002, 12)));
      Assert.False(IlFrame(0x06000001, 12).Equals(
        new CorNativeFrameSnapshotInfo(12, null, 0x06000001, ICorDebugFrameEx.CorFrameType.ILFrame, true)));
    }
  }
}
