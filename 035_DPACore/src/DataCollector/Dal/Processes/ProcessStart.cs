/*
 * Holds what is known about a started process, either passed in directly or decoded field by field
 * from a ring buffer section.
 */
using System;
using DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;
using DPA.Core.Session;

namespace DPA.Core.DataCollector.Dal.Processes;

public readonly struct ProcessStart {
  public ProcessStart(int processId, DateTime creationTime, int parentProcessId, string imageName,
                      bool     underProfiling  = false,
                      DpaMode  dpaMode         = DpaMode.Auto,
                      bool     agentEnable     = false) {
    ProcessId = processId;
    CreationTime = creationTime;
    ParentProcessId = parentProcessId;
    ImageName = imageName;
    UnderProfiling = underProfiling;
    AgentEnable = agentEnable;
    DpaMode = dpaMode;
  }

  /// <summary>
  /// Fields are read strictly in sequence with no tags or lengths between them, so this order must
  /// match the order in which the writer emitted them.
  /// </summary>
  public ProcessStart(StreamChunkedRingBufferSection section) {
    ProcessId = (int)section.ReadUInt32();
    // The raw value is a Windows file time, converted to local time by DateTime.FromFileTime.
    CreationTime = DateTime.FromFileTime((long)section.ReadUInt64());
    ParentProcessId = (int)section.ReadUInt32();
    ImageName = section.ReadUtf8String();
    UnderProfiling = section.ReadBoolean();
    // A byte of 1 maps to true and 0 to false; any other value becomes null, meaning the agent
    // state is unknown.
    AgentEnable = GetAgentEnable(section.ReadByte());
    DpaMode = (DpaMode)section.ReadByte();
    return;

    static bool? GetAgentEnable(byte value)
      => value switch {
           1 => true,
           0 => false,
           _ => null,
         };
  }

  public int ProcessId { get; }
  public DateTime CreationTime { get; }
  public int ParentProcessId { get; }
  public string ImageName { get; }
  public bool UnderProfiling { get; }
  public bool? AgentEnable { get; }
  public DpaMode DpaMode { get; }
}
