/*
 * Handles one event from a stream content reader using a caller-supplied buffer, and is
 * contravariant in the buffer type.
 */
using JetBrains.Common.Util.MemoryMappedStorage;

namespace DPA.Core.DataCollector.Dal.V2
{
    public interface IParser<in TBuffer>
    {
        void ProcessEvent(IStreamContentReader contentReader, TBuffer buffer);
    }
}
