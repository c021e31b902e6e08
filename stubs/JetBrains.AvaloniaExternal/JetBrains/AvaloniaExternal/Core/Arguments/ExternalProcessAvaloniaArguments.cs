// Stands in for the UI host's rendering arguments: the frontend's render protocol port, the names to bind the window models under, GPU use.
using JetBrains.Util.CommandLineMapper.Attributes;

namespace JetBrains.AvaloniaExternal.Core.Arguments
{
  public sealed class ExternalProcessAvaloniaArguments
  {
    [IntOption("render-port", IsRequired = true, HelpText = "Port of the IDE frontend's render protocol server")]
    public int RenderProtocolPort { get; set; }

    [StringOption("window-management-link", DefaultValue = "WindowManagementModel")]
    public string WindowManagementModelLink { get; set; }

    [StringOption("startup-windows-link", DefaultValue = "ExternalProcessStartupWindowsModel")]
    public string ProcessStartupWindowsProtocolLink { get; set; }

    [BoolOption("force-gpu")]
    public bool ForceGpu { get; set; }
  }
}
