// Stands in for the profiler's reader of the method-names section: per method, its type, name and signature as
// null-terminated UTF-16 strings.
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Common.Util.MemoryMappedStorage;
using JetBrains.DotTrace.Dal.Timeline.NewMetadata.Readers;
using JetBrains.Lifetimes;

namespace JetBrains.DotTrace.Dal.Timeline.NewMetadata.Readers.ETW.Managed.Function
{
  public class ETWManagedFunctionDataSection
  {
    private readonly Lifetime myLifetime;
    private readonly IMemoryMappedSection mySection;

    public ETWManagedFunctionDataSection(Lifetime lifetime, IMemoryMappedSection section)
    {
      myLifetime = lifetime;
      mySection = section;
    }

    public IStreamingSectionEnumerator<ETWManagedFunctionData> GetEnumerator() => new Enumerator(this);

    private sealed class Enumerator : IStreamingSectionEnumerator<ETWManagedFunctionData>
    {
      private readonly ETWManagedFunctionDataSection myOwner;
      private long myPosition;

      public Enumerator(ETWManagedFunctionDataSection owner) => myOwner = owner;

      public ETWManagedFunctionData Current { get; private set; }
      public bool HasCurrent { get; private set; }

      public bool MoveNext()
      {
        var data = myOwner.mySection.LoadSectionData(myOwner.myLifetime);
        var position = myPosition;
        HasCurrent = data != null && SectionStrings.TryRead(data, ref position, out var type) &&
                     SectionStrings.TryRead(data, ref position, out var method) &&
                     SectionStrings.TryRead(data, ref position, out var signature) &&
                     Set(new ETWManagedFunctionData { NamespaceWithClass = type, Method = method, Signature = signature });
        if (HasCurrent)
          myPosition = position;
        return HasCurrent;
      }

      private bool Set(ETWManagedFunctionData value)
      {
        Current = value;
        return true;
      }
    }
  }
}
