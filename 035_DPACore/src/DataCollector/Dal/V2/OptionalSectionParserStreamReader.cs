using JetBrains.Common.MemoryMappedStorage;
using JetBrains.DotTrace.DalInterface.Timeline;
using JetBrains.Lifetimes;
using JetBrains.Timeline.EventLog.Converter.Events;

namespace DPA.Core.DataCollector.Dal.V2
{
  /// <summary>
  /// Reads the events of a section that the collector may not have created yet: until the section of that type
  /// and version shows up in the storage there is nothing to read.
  /// </summary>
  public class OptionalSectionParserStreamReader<TBuffer, TParser> where TBuffer : BufferBase, new() where TParser : IParser<TBuffer>, new()
  {
    private readonly Lifetime myLifetime;
    private readonly IMemoryMappedStorage myStorage;
    private readonly TimelineSectionTypes myType;
    private readonly int myVersion;
    private SectionParserStreamReader<TBuffer, TParser> myReader;

    public OptionalSectionParserStreamReader(Lifetime lifetime, IMemoryMappedStorage storage, TimelineSectionTypes type, int version)
    {
      myLifetime = lifetime;
      myStorage = storage;
      myType = type;
      myVersion = version;
    }

    public TBuffer Buffer => myReader?.Buffer;

    public bool TryProcessEvent()
    {
      if (myReader == null)
      {
        var sections = ((ISectionsContainer) myStorage).LoadSections(myLifetime);
        while (myReader == null && sections.MoveNext())
        {
          if (sections.Current.Type == (int) myType && sections.Current.Version == myVersion)
            myReader = new SectionParserStreamReader<TBuffer, TParser>(myLifetime, sections.Current.CreateSection(myLifetime));
        }
        if (myReader == null)
          return false;
      }
      return myReader.TryReadNextEvent();
    }
  }
}
