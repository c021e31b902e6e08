using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model
{
  public static class SolutionRoslynFrontendModelEx
  {
    /// <summary>The key "roslynFrontendModel" names the extension on both sides; repeated calls return the same instance.</summary>
    public static RoslynFrontendModel GetRoslynFrontendModel(this Solution solution) =>
      solution.GetOrCreateExtension("roslynFrontendModel", () => new ReflectionSerializersFacade().Activator.Activate<RoslynFrontendModel>());
  }
}
