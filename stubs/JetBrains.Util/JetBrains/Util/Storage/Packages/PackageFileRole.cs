// Stands in for the platform's roles of the files in its packages, each with its folder in the package.
namespace JetBrains.Util.Storage.Packages;

public enum PackageFileRole
{
  AssetsExecutables,
}
