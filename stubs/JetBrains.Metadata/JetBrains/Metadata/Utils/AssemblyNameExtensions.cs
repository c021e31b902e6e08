// Stand-in for the platform's assembly name helpers.
namespace JetBrains.Metadata.Utils
{
  public static class AssemblyNameExtensions
  {
    public static AssemblyNameInfo? ParseAssemblyName(string displayName) => AssemblyNameInfo.TryParse(displayName);
  }
}
