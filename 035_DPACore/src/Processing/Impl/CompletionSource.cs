/*
 * Maintains an observable list of launched process names for completion. Persisted names are
 * loaded once in the constructor. After that, each newly added active session contributes its
 * process name. The name is stored as a string id and added to the list only when the processes
 * storage accepts that id as new.
 */
using System;
using DPA.Core.Storage;
using DPA.Core.Storage.Impl.Util;
using JetBrains.Annotations;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace DPA.Core.Processing.Impl
{
  [UsedImplicitly]
  public class CompletionSource : ICompletionSource
  {
    private readonly IProcessesStorage myProcessesStorage;
    private readonly IStringStorage myStringStorage;
    private readonly ListEvents<string> myLaunchedProcesses;

    public CompletionSource(IActiveSessionsFacade activeSessions,
      [NotNull] IProcessesStorage processesStorage,
      [NotNull] IStringStorage stringStorage,
      Lifetime lifetime)
    {
      myProcessesStorage = processesStorage ?? throw new ArgumentNullException(nameof(processesStorage));
      myStringStorage = stringStorage ?? throw new ArgumentNullException(nameof(stringStorage));

      myLaunchedProcesses = new ListEvents<string>(lifetime, "LaunchedProcesses");

      // Runs before the session subscription, so persisted names are in the list before any new
      // ones arrive.
      LoadLaunchedProcesses(stringStorage);
      
      activeSessions.Sessions.AddRemove.Advise_Add(lifetime, args => OnNewProcess(args.Value.Info.Name));
    }

    private void OnNewProcess(string name)
    {
      // Sessions without a name are ignored and never persisted.
      if (string.IsNullOrEmpty(name)) 
        return;
      
      var persistedItem = myStringStorage.PersistString(name);
      // TryAddProcessName works as the duplicate check. A name already recorded keeps its id and
      // is not added to the list again.
      if (myProcessesStorage.TryAddProcessName(persistedItem.Id))
        myLaunchedProcesses.Add(persistedItem.Value);
    }
    
    private void LoadLaunchedProcesses(IStringStorage stringStorage)
    {
      foreach (var processNameId in myProcessesStorage.GetLaunchedProcesses())
        myLaunchedProcesses.Add(stringStorage.LoadString(processNameId));
    }

    public IReadonlyCollectionEvents<string> LaunchedProcesses => myLaunchedProcesses;
  }
}
