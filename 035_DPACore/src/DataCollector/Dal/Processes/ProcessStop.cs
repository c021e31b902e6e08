/*
 * Carries only a process ID, read as a signed 32-bit value from a section or given directly.
 */
using DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;

namespace DPA.Core.DataCollector.Dal.Processes;

public readonly struct ProcessStop {
  public ProcessStop(StreamChunkedRingBufferSection reader) {
    ProcessId = reader.ReadInt32();
  }

  public ProcessStop(int processId) {
    ProcessId = processId;
  }

  public int ProcessId { get; }
}
