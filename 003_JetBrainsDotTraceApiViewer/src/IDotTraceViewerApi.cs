/*
 * Exposes opened snapshots as a list of controllers, and opens another snapshot from a file path
 * with a name.
 */
using JetBrains.DataFlow;
using JetBrains.Util;

namespace JetBrains.DotTrace.Api.Viewer
{
  public interface IDotTraceViewerApi
  {
    IListEvents<ISnapshotControllerApi> Snapshots { get; }
    void OpenSnapshot(FileSystemPath path, string name);
  }
}
