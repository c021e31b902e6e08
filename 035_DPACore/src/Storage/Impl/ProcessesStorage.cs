/*
 * Records each distinct launched process name once in a persistent map from the storage scope,
 * storing the map's size at insertion as the value so that first-launch order can be read back.
 */
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model.Id;
using JetBrains.Annotations;
using JetBrains.Application.PersistentMap;
using JetBrains.Util.PersistentMap;

namespace DPA.Core.Storage.Impl
{
  /// <summary>
  /// The names of the processes launched so far, kept in the solution's storage.
  /// </summary>
  [UsedImplicitly]
  public class ProcessesStorage : IProcessesStorage
  {
    /// <summary>
    /// Keys are process names; values are insertion ranks starting at 0.
    /// </summary>
    private readonly IPersistentSortedMap<StringId, long> myProcessNames;

    public ProcessesStorage([NotNull] IStorageScope storageScope)
    {
      myProcessNames = storageScope.GetMap("LaunchedProcesses", StringId.UnsafeMarshaller, UnsafeMarshallers.LongMarshaller);
    }

    public bool TryAddProcessName(StringId processName)
    {
      // The lock keeps the check and the insert together, so two threads cannot both add one name
      // or take the same rank.
      lock (myProcessNames)
      {
        if (myProcessNames.ContainsKey(processName))
          return false;
        // The rank is the count before insertion, so the first new name gets 0 and a third new
        // name gets 2.
        myProcessNames[processName] = myProcessNames.Count;
        return true;
      }
    }

    public IReadOnlyList<StringId> GetLaunchedProcesses()
    {
      // Sorting by rank returns the names in first-seen order, copied into a new list.
      lock (myProcessNames)
        return myProcessNames.OrderBy(pair => pair.Value).Select(pair => pair.Key).ToList();
    }
  }
}
