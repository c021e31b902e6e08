// Stands in for the host build script's making of packages: a NuGet package builder saved as a .nupkg and read back.
using System.IO;
using System.Linq;
using JetBrains.Util;
using JetBrains.Util.Storage;
using JetBrains.Util.Storage.Packages;
using NuGet.Packaging;

namespace JetBrains.Application.BuildScript.NuGetHelpers;

public static class JetNugetPackages
{
  public static BuiltNugetPackage FromPackageBuilder(PackageBuilder builder)
  {
    using var stream = new MemoryStream();
    builder.Save(stream);
    var nupkg = stream.ToArray();
    using var reader = new PackageArchiveReader(new MemoryStream(nupkg));
    var identity = reader.GetIdentity();
    var files = reader.GetFiles().Where(f => PackageHelper.IsPackageFile(f, PackageSaveMode.Files)).Select(f =>
    {
      using var content = reader.GetStream(f);
      using var bytes = new MemoryStream();
      content.CopyTo(bytes);
      return ImmutableFileItem.CreateFromBytes(FileSystemPath.Parse(f), bytes.ToArray()).WithRelativePath(f);
    }).ToList();
    var dependencies = reader.GetPackageDependencies().SelectMany(g => g.Packages).Select(d => d.Id).Distinct().ToList();
    return new BuiltNugetPackage(new JetPackageIdentity(identity.Id, identity.Version.ToNormalizedString()), dependencies, files,
      ImmutableFileItem.CreateFromBytes(FileSystemPath.Parse($"{identity.Id}.{identity.Version.ToNormalizedString()}.nupkg"), nupkg));
  }
}
