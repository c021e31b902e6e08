// Stands in for the IDE's store of the solution's caches on disk.
using JetBrains.Util;

namespace JetBrains.ProjectModel.Caches;

public interface ISolutionCaches
{
  /// <summary>The solution's folder for caches that outlive the session.</summary>
  FileSystemPath PersistentCacheFolder { get; }
}
