using System;
using JetBrains.Collections.Viewable;

namespace JetBrains.Rider.Model
{
  /// <summary>The protocol's row of one snapshot of the active session, from its start (UTC) on.</summary>
  public class RdControllerSnapshot
  {
    public RdControllerSnapshot(int pid, DateTime timestamp)
    {
      Pid = pid;
      Timestamp = timestamp;
    }

    public int Pid { get; }

    public DateTime Timestamp { get; }

    public IViewableProperty<string> Process { get; } = new ViewableProperty<string>("");

    public IViewableProperty<RdControllerSnapshotStatus> Status { get; } = new ViewableProperty<RdControllerSnapshotStatus>(RdControllerSnapshotStatus.Pending);

    /// <summary>Seconds recorded so far.</summary>
    public IViewableProperty<long> Duration { get; } = new ViewableProperty<long>(0);

    public IViewableProperty<string> Size { get; } = new ViewableProperty<string>("");

    public IViewableProperty<string> Path { get; } = new ViewableProperty<string>("");

    /// <summary>The id the snapshot list's actions use for this snapshot.</summary>
    public IViewableProperty<string> ArtefactId { get; } = new ViewableProperty<string>("");

    public IViewableProperty<Progress> Progress { get; } = new ViewableProperty<Progress>();
  }
}
