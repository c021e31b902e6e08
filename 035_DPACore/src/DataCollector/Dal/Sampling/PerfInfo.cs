namespace DPA.Core.DataCollector.Dal.Sampling;

// For struct^ https://github.com/microsoft/perfview/blob/71daef39ae5ba35e0db289fe2f284e0b28271df1/src/TraceEvent/Parsers/KernelTraceEventParser.cs#L7206
// For Parser^ https://github.com/microsoft/perfview/blob/71daef39ae5ba35e0db289fe2f284e0b28271df1/src/TraceEvent/Parsers/KernelTraceEventParser.cs#L7128
// For Record^ https://github.com/microsoft/perfview/blob/71daef39ae5ba35e0db289fe2f284e0b28271df1/src/TraceEvent/Parsers/KernelTraceEventParser.cs#L8685
/// <summary>
/// Only raised when sampling tracing kernel provider is enabled.
/// Provider event for a manifest based or classic Event Tracing for Windows(ETW) event. The event can correspond to
/// providers enabled for both private loggers and system loggers. For information about configuration of an event,
/// see the event manifest ("man" file installed with the common information model (CIM)); it contains information
/// about all events that can be reported on a computer.
/// See: https://docs.microsoft.com/en-us/windows/win32/etw/perfinfo
/// </summary>
public readonly record struct PerfInfo(
    uint ThreadId
);
