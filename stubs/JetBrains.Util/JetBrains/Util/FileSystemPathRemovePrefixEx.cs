// Stand-in for the platform's path operation that cuts a parent folder off a path.
namespace JetBrains.Util
{
  public static class FileSystemPathRemovePrefixEx
  {
    /// <summary>The part of the path below the prefix; the path itself when the prefix is not one of its parents.</summary>
    public static FileSystemPath RemovePrefix(this FileSystemPath path, FileSystemPath prefix)
    {
      var full = path.FullPath;
      var head = prefix.FullPath.TrimEnd('/', '\\');
      if (prefix.IsEmpty || !full.StartsWith(head, System.StringComparison.Ordinal) ||
          full.Length > head.Length && full[head.Length] != '/' && full[head.Length] != '\\') return path;
      return FileSystemPath.TryParse(full.Substring(head.Length).TrimStart('/', '\\'));
    }
  }
}
