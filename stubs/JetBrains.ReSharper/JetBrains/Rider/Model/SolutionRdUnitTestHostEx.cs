// Stands in for the IDE's access to a solution's unit testing model.
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model;

public static class SolutionRdUnitTestHostEx
{
  private static readonly ReflectionRdActivator ourActivator = new(new ReflectionSerializers());

  public static RdUnitTestHost GetRdUnitTestHost(this Solution solution) =>
    solution.GetOrCreateExtension("rdUnitTestHost", () => ourActivator.Activate<RdUnitTestHost>());
}
