// Stands in for the profiler engine's settings of how a profiled test run is controlled (locally or from a remote end point).
using JetBrains.Profiler.Windows.Signal;

namespace JetBrains.Common.UnitTesting.HostController;

public class ControlKindSettings
{
  public ControlKind? ControlKind { get; set; }
  public string RemoteEndPoint { get; set; }
}
