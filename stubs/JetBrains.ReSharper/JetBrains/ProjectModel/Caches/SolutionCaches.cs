// Stands in for the IDE's store of the solution's caches on disk: a folder per solution under the temporary folder.
using JetBrains.Util;

namespace JetBrains.ProjectModel.Caches;

public class SolutionCaches : ISolutionCaches
{
  public SolutionCaches(ISolution solution) =>
    PersistentCacheFolder = FileSystemPath.Parse(System.IO.Path.GetTempPath()).Combine("SolutionCaches").Combine(solution.SolutionDirectory.Path.Name);

  public FileSystemPath PersistentCacheFolder { get; }
}
