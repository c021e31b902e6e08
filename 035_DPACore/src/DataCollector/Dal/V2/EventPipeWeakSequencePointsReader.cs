using System.Collections.Generic;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Common.Util.MemoryMappedStorage;
using JetBrains.Common.Util.MemoryMappedStorage.Impl;
using JetBrains.DotTrace.DalInterface.Timeline;
using JetBrains.Lifetimes;

namespace DPA.Core.DataCollector.Dal.V2
{
  /// <summary>
  /// Reader of the EventPipe sequence points section, which marks how far each event section is complete.
  /// The section starts with the number of event sections it covers and their types (uint each); each sequence
  /// point that follows is its timestamp and, per covered section, the offset up to which it is complete (ulong each).
  /// </summary>
  public class EventPipeWeakSequencePointsReader
  {
    private readonly IStreamContentReader myReader;

    public EventPipeWeakSequencePointsReader(Lifetime lifetime, IMemoryMappedSection section)
    {
      myReader = new StreamContentReader(lifetime, section.LoadSectionData(lifetime), 0);
    }

    private readonly List<TimelineSectionTypes> myTypes = new List<TimelineSectionTypes>();

    /// <summary>The event sections covered, read from the section's header at first use.</summary>
    public List<TimelineSectionTypes> Types
    {
      get
      {
        TryReadHeader();
        return myTypes;
      }
    }

    /// <summary>The offsets of the last sequence point read, in the order of <see cref="Types"/>.</summary>
    public ulong[] Data { get; private set; }

    public ulong Timestamp { get; private set; }

    /// <summary>Reads the next sequence point once the collector has written it whole.</summary>
    public bool TryProcessEvent()
    {
      if (!TryReadHeader()) return false;
      if (myReader.Length - myReader.CurrentPosition < sizeof(ulong) * (Data.Length + 1)) return false;
      Timestamp = myReader.ReadUInt64();
      for (var i = 0; i < Data.Length; i++)
        Data[i] = myReader.ReadUInt64();
      return true;
    }

    private bool TryReadHeader()
    {
      if (Data != null) return true;
      if (myReader.Length - myReader.CurrentPosition < sizeof(uint)) return false;
      var count = myReader.ReadUInt32();
      for (var i = 0; i < count; i++)
        myTypes.Add((TimelineSectionTypes) myReader.ReadUInt32());
      Data = new ulong[count];
      return true;
    }
  }
}
