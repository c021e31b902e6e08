// Stands in for the platform's folders in a package that hold the files of each role.
namespace JetBrains.Util.Storage.Packages;

public static class PackageFileRoleEx
{
  public static RelativePath GetBaseFolderInPackage(this PackageFileRole role) => role switch
  {
    PackageFileRole.AssetsExecutables => (RelativePath)"assets" / "executables",
    _ => throw new System.ArgumentOutOfRangeException(nameof(role), role, null),
  };
}
