using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Mono.Debugging.Win32.Frames;

namespace Mono.Debugging.Win32.Snapshot
{
  /// <summary>
  /// The recorded frames of a handled exception, innermost first, shown above the live stack: the outermost recorded
  /// frame's caller is the live top frame.
  /// </summary>
  public class CorSnapshotFramesTrace
  {
    [NotNull, ItemNotNull] private readonly ICorFrame[] myFrames;
    [CanBeNull] private readonly ICorFrame myTopFrame;

    public CorSnapshotFramesTrace([NotNull, ItemNotNull] IEnumerable<CorFrameSnapshotInfo> snapshotInfos,
      [CanBeNull] ICorFrame topFrame)
    {
      myTopFrame = topFrame;
      // Each frame gets its index, which GetCallee and GetCaller use to find its neighbours.
      myFrames = snapshotInfos.Select(CreateFrame).ToArray();
    }

    /// <summary>
    /// The first matching arm wins, so a more specific info type must stay above any type it
    /// derives from.
    /// </summary>
    private ICorFrame CreateFrame(CorFrameSnapshotInfo info, int index) => info switch
    {
      CorIlFrame2SnapshotInfo il2 => new CorIlFrame2Snapshot(il2, this, index),
      CorIlFrameSnapshotInfo il => new CorIlFrameSnapshot(il, this, index),
      CorNativeFrameSnapshotInfo native => new CorNativeFrameSnapshot(native, this, index),
      _ => new CorInternalFrameSnapshot((CorInternalFrameSnapshotInfo) info, this, index),
    };

    [NotNull, ItemNotNull]
    public IEnumerable<ICorFrame> GetFrames() => myFrames;

    [CanBeNull]
    public ICorFrame GetCallee(int index) => index > 0 ? myFrames[index - 1] : null;

    [CanBeNull]
    public ICorFrame GetCaller(int index) => index + 1 < myFrames.Length ? myFrames[index + 1] : myTopFrame;
  }
}
