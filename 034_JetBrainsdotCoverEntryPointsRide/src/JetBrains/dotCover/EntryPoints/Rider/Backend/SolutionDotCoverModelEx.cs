// The coverage plug-in's model of a solution, created on first use and kept with the solution's model.
using JetBrains.Rd.Reflection;
using JetBrains.Rider.Model;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend
{
  public static class SolutionDotCoverModelEx
  {
    private static readonly ReflectionRdActivator ourActivator = new ReflectionRdActivator(new ReflectionSerializers());

    public static DotCoverModel GetDotCoverModel(this Solution solution) =>
      solution.GetOrCreateExtension("dotCoverModel", () => ourActivator.Activate<DotCoverModel>());
  }
}
