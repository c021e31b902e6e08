/*
 * Serializes a stack-trace collection request: process id, suspend flag, optional timeout, then
 * snapshot flag. Read and Write use the same fixed order.
 */
using JetBrains.Rd;
using JetBrains.Serialization;

namespace JetBrains.Rider.Model.ClrStackWorker;

/// <summary>Which process to collect stack traces of, and how.</summary>
public sealed class CollectStackTracesArgs
{
  public CollectStackTracesArgs(int pid, bool suspend, int? timeoutMS, bool createSnapshotAndAttach)
  {
    Pid = pid;
    Suspend = suspend;
    TimeoutMS = timeoutMS;
    CreateSnapshotAndAttach = createSnapshotAndAttach;
  }

  public int Pid { get; }

  public bool Suspend { get; }

  public int? TimeoutMS { get; }

  public bool CreateSnapshotAndAttach { get; }

  public static readonly CtxReadDelegate<CollectStackTracesArgs> Read = (ctx, reader) =>
  {
    var pid = reader.ReadInt();
    var suspend = reader.ReadBool();
    // The nullable timeout travels as a presence flag, followed by the value only when it is set.
    // For example, null is read as just false, and 5000 as true followed by 5000.
    int? timeoutMS = reader.ReadBool() ? reader.ReadInt() : null;
    // The snapshot flag comes after the timeout, matching the order used by Write.
    return new CollectStackTracesArgs(pid, suspend, timeoutMS, reader.ReadBool());
  };

  public static readonly CtxWriteDelegate<CollectStackTracesArgs> Write = (ctx, writer, value) =>
  {
    writer.Write(value.Pid);
    writer.Write(value.Suspend);
    writer.Write(value.TimeoutMS.HasValue);
    if (value.TimeoutMS is { } timeoutMS) writer.Write(timeoutMS);
    writer.Write(value.CreateSnapshotAndAttach);
  };
}
