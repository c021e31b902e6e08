// Stands in for the platform's namespace JetBrains.Util.Dotnet.TargetFrameworkIds, which the designer imports.
namespace JetBrains.Util.Dotnet.TargetFrameworkIds
{
  internal static class NamespaceAnchor
  {
  }
}
