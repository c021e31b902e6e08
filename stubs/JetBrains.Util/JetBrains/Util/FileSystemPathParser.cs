// Stands in for the platform's path parser: normalizes a path to its full form.
using System;
using System.IO;

namespace JetBrains.Util;

public static class FileSystemPathParser
{
  public static bool TryNormalize(string path, InteractionContext context, bool allowRelative, out string normalized, out string? error)
  {
    try
    {
      normalized = allowRelative && !Path.IsPathRooted(path) ? path : Path.GetFullPath(path);
      error = null;
      return true;
    }
    catch (Exception e) when (e is ArgumentException or NotSupportedException or PathTooLongException)
    {
      normalized = path;
      error = e.Message;
      return false;
    }
  }
}
