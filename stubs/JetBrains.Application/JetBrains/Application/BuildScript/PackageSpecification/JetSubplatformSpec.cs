// Stands in for the host build script's package specification of a subplatform.

namespace JetBrains.Application.BuildScript.PackageSpecification;

public class JetSubplatformSpec
{
  /// <summary>
  /// The product this subplatform's package complements, e.g. the IDE it ships with.
  /// </summary>
  public string ComplementedProductName { get; set; }

  /// <summary>The product that hosts this one.</summary>
  public string HostName { get; set; }

  public string[] VsHosts { get; set; }

  public ProductInstallSpec InstallOptions { get; set; }

  /// <summary>For a package of binaries built elsewhere: the product they belong to.</summary>
  public string BinaryPackageFor { get; set; }

  /// <summary>The runtimes the binaries are for; none for all.</summary>
  public string[] BinaryPackageRuntimeIds { get; set; }
}
