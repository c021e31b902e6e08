using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Metadata.Debug;
using JetBrains.Util;

namespace Mono.Debugging.ModuleSymbols.External
{
  internal class ExternalSymbolsSet
  {
    private readonly object myLock = new object();
    /// <summary>
    /// Read and written outside myLock.
    /// </summary>
    private bool myDecompiledSourcesEnabled = true;

    [NotNull]
    private readonly HashSet<LoadedSymbols> myLoadedSymbols = new HashSet<LoadedSymbols>();

    [NotNull]
    private readonly HashSet<LoadedSymbols> myUsedSymbols = new HashSet<LoadedSymbols>();

    private readonly Signal<Unit> mySignal = new Signal<Unit>();

    public ISignal<Unit> Changed => mySignal;

    public IReadOnlyCollection<LoadedSymbols> UsedSymbols
    {
      get
      {
        lock (myLock)
          return myUsedSymbols.ToArray();
      }
    }

    public void Add(LoadedSymbols symbols)
    {
      lock (myLock)
      {
        // Duplicates are ignored, and the signal fires only when newly loaded symbols also count
        // as used.
        if (!myLoadedSymbols.Add(symbols))
          return;

        if (!AreSymbolsUsed(symbols))
          return;

        myUsedSymbols.Add(symbols);
        mySignal.Fire();
      }
    }

    public bool HasOnly(LoadedSymbols symbols)
    {
      lock (myLock)
        return myLoadedSymbols.Count == 1 && myLoadedSymbols.Contains(symbols);
    }

    public void Clear()
    {
      lock (myLock)
      {
        myLoadedSymbols.Clear();
        myUsedSymbols.Clear();
      }
      // Fires after releasing the lock, even when both sets were already empty.
      mySignal.Fire();
    }

    public bool DecompiledSymbolsEnabled()
    {
      return myDecompiledSourcesEnabled;
    }

    public void SetDecompiledSymbolsEnabled(bool enabled)
    {
      // Sync then recomputes the used subset from all loaded symbols; the signal fires even if
      // nothing changed.
      myDecompiledSourcesEnabled = enabled;
      lock (myLock)
        Sync();

      mySignal.Fire();
    }

    private void Sync()
    {
      // Iterates a snapshot because entries are removed from the same set during the loop.
      foreach (var loadedSymbols in myUsedSymbols.ToArray())
      {
        if (!AreSymbolsUsed(loadedSymbols))
        {
          myUsedSymbols.Remove(loadedSymbols);
        }
      }

      foreach (var loadedSymbols in myLoadedSymbols)
      {
        if (AreSymbolsUsed(loadedSymbols))
        {
          myUsedSymbols.Add(loadedSymbols);
        }
      }
    }

    private bool AreSymbolsUsed([NotNull] LoadedSymbols symbols)
    {
      if (symbols.DebugDataOrigin == DebugDataOrigin.ExternalReflector && !myDecompiledSourcesEnabled)
        return false;

      return true;
    }
  }
}
