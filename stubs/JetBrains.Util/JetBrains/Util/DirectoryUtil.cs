// Stand-in for the platform's folder helpers.
using System;
using System.IO;

namespace JetBrains.Util
{
  public static class DirectoryUtil
  {
    // Tries to create and delete a file in the folder.
    public static bool HasWritePermissionOnDir(string path)
    {
      try
      {
        var probe = Path.Combine(path, Guid.NewGuid().ToString("N"));
        File.WriteAllBytes(probe, Array.Empty<byte>());
        File.Delete(probe);
        return true;
      }
      catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
      {
        return false;
      }
    }
  }
}
