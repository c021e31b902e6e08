// Stands in for the platform's file system helpers: temporary files and folders.
using System;
using System.IO;

namespace JetBrains.Util
{
  public static class FileSystemDefinition
  {
    /// <summary>The separator of paths in the given context; every context is this machine here.</summary>
    public static string GetPathSeparator(InteractionContext context) => Path.DirectorySeparatorChar.ToString();

    /// <summary>How this machine's file system compares paths.</summary>
    public static StringComparison PathStringComparison => Path.DirectorySeparatorChar == '\\' ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;

    /// <summary>This machine's folder for temporary files.</summary>
    public static FileSystemPath GetTempPath() => FileSystemPath.Parse(Path.GetTempPath());

    /// <summary>Creates a file, empty unless content is given, named prefix + unique id + extension in the folder (the temporary folder when null).</summary>
    public static FileSystemPath CreateTemporaryFile(FileSystemPath? folder, string extension, string prefix, byte[]? content)
    {
      var dir = folder == null || folder.IsEmpty ? Path.GetTempPath() : folder.FullPath;
      var path = Path.Combine(dir, prefix + Guid.NewGuid().ToString("N") + extension);
      File.WriteAllBytes(path, content ?? Array.Empty<byte>());
      return FileSystemPath.Parse(path);
    }
  
    /// <summary>Creates and gives the folder name under parent (the temporary folder when empty).</summary>
    public static FileSystemPath CreateTemporaryDirectory(FileSystemPath? parent, string name)
    {
      var dir = Path.Combine(parent == null || parent.IsEmpty ? Path.GetTempPath() : parent.FullPath, name);
      Directory.CreateDirectory(dir);
      return FileSystemPath.Parse(dir);
    }
  }
}
