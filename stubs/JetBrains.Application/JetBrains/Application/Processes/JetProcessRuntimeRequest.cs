// Stands in for the host platform's request for the runtime a process runs on.
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.Application.Processes;

public sealed class JetProcessRuntimeRequest
{
  public JetProcessRuntimeRequest(TargetFrameworkId? targetFrameworkId) => TargetFrameworkId = targetFrameworkId;

  /// <summary>
  /// Null: the process runs as it is.
  /// </summary>
  public TargetFrameworkId? TargetFrameworkId { get; }
}
