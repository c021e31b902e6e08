using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model
{
  public static class SolutionDpaModelEx
  {
    /// <summary>The extension named "dpaModel" on both sides; repeated calls return the same instance.</summary>
    public static DpaModel GetDpaModel(this Solution solution) =>
      solution.GetOrCreateExtension("dpaModel", () => new ReflectionSerializersFacade().Activator.Activate<DpaModel>());
  }
}
