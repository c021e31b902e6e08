using System;
using DPA.Core.Session;

namespace DPA.Core.Processing.Impl.ProcessTree
{
  /// <summary>
  /// A process as the process tree learns of its start: id, creation time, parent, image, and how DPA is set up for it.
  /// </summary>
  public sealed record ProcessStartInfo(
    int ProcessId,
    DateTime CreationTime,
    int ParentProcessId,
    string ImageName,
    bool IsUnderProfiling,
    bool? IsAgentEnable,
    DpaMode DpaMode);
}
