using JetBrains.Core;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Rider.Model;

/// <summary>Between the backend and the IDE frontend: the frontend's view of files on disk.</summary>
[RdExt]
public class FileSystemModel : RdExtReflectionBindableBase
{
  public RdCall<RdFsRefreshRequest, Unit> RefreshPaths { get; }
}
