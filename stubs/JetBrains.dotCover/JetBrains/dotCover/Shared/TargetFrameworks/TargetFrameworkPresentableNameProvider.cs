// Stands in for the coverage engine's short names of target frameworks.
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.dotCover.Shared.TargetFrameworks;

public static class TargetFrameworkPresentableNameProvider
{
  public static string GetShortName(TargetFrameworkId framework) => framework.ToString();
}
