/*
 * Command-line options for the worker, mapped by attributes: a required integer port and parent
 * process ID, each set once through an init accessor.
 */
using JetBrains.Util.CommandLineMapper.Attributes;

namespace JetBrains.ClrStack.Worker
{
  [AppName("JetBrains.ClrStack.Worker")]
  public class WorkerOptions
  {
#pragma warning disable 8618
    [IntOption("port", IsRequired = true, HelpText = "Port")]
    public int Port { get; init; }

    [IntOption("parentPid", IsRequired = true, HelpText = "Parent process ID")]
    public int ParentPid { get; init; }
#pragma warning restore 8618
  }
}
