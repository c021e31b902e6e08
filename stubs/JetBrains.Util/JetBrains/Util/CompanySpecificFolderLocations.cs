// Stands in for the platform's well-known folders: the temporary folder of this user.
using System.IO;

namespace JetBrains.Util
{
  public static class CompanySpecificFolderLocations
  {
    public static FileSystemPath TempFolder => FileSystemPath.Parse(Path.GetTempPath());
  }
}
