// Stands in for the profiler's reader of the module data section, read by position (the IL path, null-terminated UTF-16).
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.DotTrace.Dal.Timeline.NewMetadata.Readers;
using JetBrains.Lifetimes;

namespace JetBrains.DotTrace.Dal.Timeline.NewMetadata.Readers.ETW.Managed.Module
{
  public class ETWManagedModuleDataSection
  {
    private readonly Lifetime myLifetime;
    private readonly IMemoryMappedSection mySection;

    public ETWManagedModuleDataSection(Lifetime lifetime, IMemoryMappedSection section)
    {
      myLifetime = lifetime;
      mySection = section;
    }

    public ETWManagedModuleData ReadAt(long offset)
    {
      var data = mySection.LoadSectionData(myLifetime);
      return data != null && SectionStrings.TryRead(data, ref offset, out var path) ? new ETWManagedModuleData { ILPath = path } : default;
    }
  }
}
