// Stands in for the host's discovery of the products installed beside it: a product is installed when its folder exists under the install root.
using JetBrains.Util;

namespace JetBrains.Application.Install.Installable;

public class InstalledProductsDiscoveryComponent
{
  private readonly FileSystemPath myInstallRoot;

  public InstalledProductsDiscoveryComponent(FileSystemPath installRoot) => myInstallRoot = installRoot;

  /// <summary>The product's host folder, or null when it is not installed.</summary>
  public FileSystemPath? GetInstalledHostFolder(string productName)
  {
    var folder = myInstallRoot / productName;
    return folder.ExistsDirectory ? folder : null;
  }
}
