// Stands in for the IDE's store of the solution's caches on disk: the folder "caches" in the solution's folder.
using JetBrains.Util;

namespace JetBrains.ProjectModel.Caches;

public class SolutionCaches : ISolutionCaches
{
  public SolutionCaches(ISolution solution) =>
    PersistentCacheFolder = solution.SolutionDirectory.ToNativeFileSystemPath().Combine("caches");

  public FileSystemPath PersistentCacheFolder { get; }
}
