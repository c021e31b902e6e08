// Stands in for the host build script's conventions of the product's NuGet packages.
namespace JetBrains.Application.BuildScript.PackageSpecification;

public static class NugetApplicationPackageConvention
{
  public static class Const
  {
    public static class Version
    {
      public static readonly System.Version PackageMinNugetClientVersion = new(2, 12);
    }

    public static class Extension
    {
      /// <summary>The extension of the file that carries a package's platform metadata.</summary>
      public const string JetMetadataInNugetFileExt = ".JetMetadata";
    }
  }
}
