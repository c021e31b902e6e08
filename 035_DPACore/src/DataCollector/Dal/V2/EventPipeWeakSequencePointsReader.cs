using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Lifetimes;

namespace DPA.Core.DataCollector.Dal.V2
{
  /// <summary>
  /// Reader of the EventPipe sequence points section, which marks how far each event section is complete.
  /// </summary>
  public class EventPipeWeakSequencePointsReader
  {
    private readonly IMemoryMappedSection mySection;

    public EventPipeWeakSequencePointsReader(Lifetime lifetime, IMemoryMappedSection section)
    {
      mySection = section;
    }
  }
}
