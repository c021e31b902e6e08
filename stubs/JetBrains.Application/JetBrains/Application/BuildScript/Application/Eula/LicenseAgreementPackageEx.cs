// Stands in for the host build script's helper that puts a licence agreement into a NuGet package: its text as the package's licence file.
using System.IO;
using System.Text;
using NuGet.Packaging;
using NuGet.Packaging.Licenses;

namespace JetBrains.Application.BuildScript.Application.Eula;

public static class LicenseAgreementPackageEx
{
  public const string LicenseFileName = "LICENSE.txt";

  public static void SetLicense(this PackageBuilder builder, RiderSdkLicenseAgreementArtifact agreement, bool asFile)
  {
    if (!asFile) return;
    builder.Files.Add(new PhysicalPackageFile(new MemoryStream(Encoding.UTF8.GetBytes(agreement.Text))) { TargetPath = LicenseFileName });
    builder.LicenseMetadata = new LicenseMetadata(LicenseType.File, LicenseFileName, null, null, LicenseMetadata.CurrentVersion);
  }
}
