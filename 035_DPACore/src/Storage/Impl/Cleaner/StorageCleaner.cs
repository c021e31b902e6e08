using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DPA.Core.Model.Id;
using JetBrains.Annotations;
using JetBrains.Util;

namespace DPA.Core.Storage.Impl.Cleaner
{
  /// <summary>
  /// Removes what no active issue needs any more from the outdater's archive: the method instances (bodies) that no
  /// active issue was seen in, then the module instances (builds) that no remaining method instance is in.
  /// </summary>
  [UsedImplicitly]
  public class StorageCleaner : IStorageCleaner
  {
    private static readonly ILogger ourLogger = Logging.Logger.GetLogger<StorageCleaner>();
    private readonly IOutdaterArchiveStorage myOutdaterArchiveStorage;

    public StorageCleaner(IOutdaterArchiveStorage outdaterArchiveStorage) => myOutdaterArchiveStorage = outdaterArchiveStorage;

    /// <summary>
    /// True when something was removed.
    /// </summary>
    public bool Clean(CancellationToken cancellationToken)
    {
      var usedMethodInstances = myOutdaterArchiveStorage.EnumerateMethodInstancesForActiveIssues()
        .SelectMany(pair => pair.Value).ToHashSet();
      var removed = 0;
      var usedModuleInstances = new HashSet<ModuleInstanceId>();
      using (var methods = myOutdaterArchiveStorage.GetMethodInstanceCleaningEnumerator(id =>
             {
               var unused = !usedMethodInstances.Contains(id);
               if (unused) removed++;
               return unused;
             }))
        while (methods.MoveNext())
        {
          cancellationToken.ThrowIfCancellationRequested();
          usedModuleInstances.Add(methods.Current.Value.ModuleInstanceId);
        }

      using (var modules = myOutdaterArchiveStorage.GetModuleInstanceCleaningEnumerator(id =>
             {
               var unused = !usedModuleInstances.Contains(id);
               if (unused) removed++;
               return unused;
             }))
        while (modules.MoveNext())
          cancellationToken.ThrowIfCancellationRequested();

      ourLogger.Info($"Removed {removed} method and module instances no active issue needs");
      return removed > 0;
    }
  }
}
