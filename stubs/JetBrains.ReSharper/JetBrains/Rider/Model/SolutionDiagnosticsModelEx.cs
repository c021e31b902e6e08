// Stands in for the IDE's access to a solution's diagnostics model.
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model;

public static class SolutionDiagnosticsModelEx
{
  private static readonly ReflectionRdActivator ourActivator = new(new ReflectionSerializers());

  public static RdDiagnosticsModel GetDiagnosticsModel(this Solution solution) =>
    solution.GetOrCreateExtension("diagnosticsModel", () => ourActivator.Activate<RdDiagnosticsModel>());
}
