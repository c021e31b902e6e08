// Stands in for the host build script's naming of the package a subplatform is built into.

namespace JetBrains.Application.BuildScript.Solution;

public static class AllAssembliesLocator
{
  /// <summary>The company prefix, then the subplatform's path with its separators as dots (a name that already starts with the prefix keeps it once).</summary>
  public static string GetSubplatformPackageId(SubplatformName name, string company)
  {
    var id = name.RelativePath.Path.Replace('\\', '.').Replace('/', '.');
    return id.StartsWith(company + ".") ? id : company + "." + id;
  }
}
