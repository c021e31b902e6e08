// Stands in for the UI host's process arguments: the ports of the IDE backend's and frontend's protocol servers that the process connects to.
using JetBrains.Util.CommandLineMapper.Attributes;

namespace JetBrains.AvaloniaExternal.Core.Arguments
{
  public sealed class ExternalProcessArguments
  {
    [IntOption("backend-port", IsRequired = true, HelpText = "Port of the IDE backend's protocol server")]
    public int BackendPort { get; set; }

    [IntOption("frontend-port", IsRequired = true, HelpText = "Port of the IDE frontend's protocol server")]
    public int RiderPort { get; set; }
  }
}
