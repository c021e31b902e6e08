// Stands in for the profiler libraries' enumerator over the sections nested in a section.
using System.Collections.Generic;

namespace JetBrains.Common.MemoryMappedStorage
{
  public interface ISectionsEnumerator : IEnumerator<ISectionHeader>
  {
  }
}
