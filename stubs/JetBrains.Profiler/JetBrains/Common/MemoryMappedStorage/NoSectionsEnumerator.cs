// Stands in for the profiler libraries' enumerator of a section that holds no nested sections.
using System.Collections;

namespace JetBrains.Common.MemoryMappedStorage
{
  internal sealed class NoSectionsEnumerator : ISectionsEnumerator
  {
    public ISectionHeader Current => null;

    object IEnumerator.Current => null;

    public bool MoveNext() => false;

    public void Reset()
    {
    }

    public void Dispose()
    {
    }
  }
}
