namespace DPA.Core.DataCollector.Etw;

/// <summary>
/// Where the ETW collector's pipe is: on this machine, named by the prefix and the collector's process id.
/// </summary>
public static class DpaEtwConstants
{
    public const string PipeServerIpEndpoint = ".";
    public const string PipeNamePrefix = "JetBrains.DPA.Collector.";
}
