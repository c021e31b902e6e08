// Stands in for the profiler libraries' view of a storage as the sections it holds, in the order they were created.
using System.Collections.Generic;
using JetBrains.Lifetimes;

namespace JetBrains.Common.MemoryMappedStorage
{
  public interface ISectionsContainer
  {
    IEnumerator<ISectionHeader> LoadSections(Lifetime lifetime);
  }
}
