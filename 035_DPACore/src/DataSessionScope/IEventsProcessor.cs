using JetBrains.DotTrace.DalInterface.Timeline;

namespace DPA.Core.DataSessionScope
{
    public interface IEventsProcessor
    {
        /// <summary>
        /// Returns false when no current event is there to read.
        /// </summary>
        bool TryGetCurrentEventTimestamp(out ulong timestamp);
        
        void ProcessEvent(); // advances by one event
        
        /// <summary>
        /// Returns a ulong offset, presumably where processing stopped.
        /// </summary>
        ulong ProcessEventsUntilOffset(ulong offset); // advances until given offset

        TimelineSectionTypes SectionType { get; }
    }
}
