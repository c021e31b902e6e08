/*
 * Remembers a text range for each stack frame id, together with its document coordinates and a
 * document checksum. Writes are confined to the main thread by assertion, while reads go straight
 * to a concurrent dictionary and so may come from other threads.
 */
using System.Collections.Concurrent;
using DPA.Core.Model.Id;
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.DocumentModel;
using JetBrains.Util;

namespace DPA.Core.Presentation.Impl
{
  public class ModifiedRange
  {
    public readonly TextRange Range;
    public readonly DocumentCoords Coords;
    public readonly byte[] DocumentChecksum;

    public ModifiedRange(TextRange range, DocumentCoords coords, byte[] documentChecksum)
    {
      Range = range;
      DocumentChecksum = documentChecksum;
      Coords = coords;
    }
  }

  [ThreadUnsafe]
  [UsedImplicitly]
  public class ModifiedRangeStorage
  {
    private readonly IShellLocks myLocks;
    private readonly ConcurrentDictionary<StackFrameId, ModifiedRange> myStorage = new ConcurrentDictionary<StackFrameId, ModifiedRange>();

    public ModifiedRangeStorage(IShellLocks locks)
    {
      myLocks = locks;
    }

    public void CreateOrUpdate(StackFrameId sfId, TextRange range, DocumentCoords coords, byte[] checksum)
    {
      myLocks.AssertMainThread();
      // The indexer replaces any existing entry for the same frame, so a second call overwrites
      // the first.
      myStorage[sfId] = new ModifiedRange(range, coords, checksum);
    }

    public bool TryGetValue(StackFrameId sfId, out ModifiedRange result)
    {
      return myStorage.TryGetValue(sfId, out result);
    }

    public void Remove(StackFrameId sfId)
    {
      myLocks.AssertMainThread();
      // Removing an id that was never stored is a no-op.
      myStorage.TryRemove(sfId, out _);
    }
  }
}
