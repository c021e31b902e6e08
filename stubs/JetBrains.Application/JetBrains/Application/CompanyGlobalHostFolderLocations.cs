// Stands in for the host platform's per-user folders of a product host, under this user's local application data.
using System.IO;
using JetBrains.Application.BuildScript.Application;
using JetBrains.Util;

namespace JetBrains.Application;

public static class CompanyGlobalHostFolderLocations
{
  public static FileSystemPath GetHostFolder(HostInfo hostInfo, HostFolderLifetime lifetime)
  {
    var root = lifetime == HostFolderLifetime.Temporary
      ? Path.GetTempPath()
      : System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.Create);
    return FileSystemPath.Parse(root) / "JetBrains" / hostInfo.HostFolderName;
  }
}
