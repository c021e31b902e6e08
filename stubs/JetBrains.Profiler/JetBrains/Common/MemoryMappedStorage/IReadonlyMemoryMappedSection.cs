// Stands in for the profiler libraries' section as a reader sees it: its header, nested sections and data.
using JetBrains.Lifetimes;

namespace JetBrains.Common.MemoryMappedStorage
{
  public interface IReadonlyMemoryMappedSection
  {
    /// <summary>Headers are not kept in this storage's file: a reader finds none.</summary>
    IReadonlyMemoryMappedHeader LoadHeader(Lifetime lifetime) => null;

    /// <summary>This storage does not nest sections: a section holds none.</summary>
    ISectionsEnumerator LoadSections(Lifetime lifetime) => new NoSectionsEnumerator();

    IReadonlyMemoryMappedSectionData LoadSectionData(Lifetime lifetime);
  }
}
