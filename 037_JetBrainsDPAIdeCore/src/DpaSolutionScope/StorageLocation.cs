using DPA.Core.Storage;
using JetBrains.ProjectModel.Caches;
using JetBrains.Util;

namespace JetBrains.DPA.Ide.Core.DpaSolutionScope
{
  /// <summary>
  /// The IDE keeps the analysis storage of a solution in the solution's caches folder.
  /// </summary>
  public class StorageLocation : IStorageLocation
  {
    public StorageLocation(ISolutionCaches caches)
    {
      Directory = caches.PersistentCacheFolder.Combine("DPA");
    }

    public FileSystemPath Directory { get; }
  }
}
