// Stand-in for the platform's file system path: an absolute or relative path with file helpers.
using System;
using System.IO;

namespace JetBrains.Util
{
  public sealed class FileSystemPath
  {
    public static readonly FileSystemPath Empty = new FileSystemPath("");

    private FileSystemPath(string path) => FullPath = path;

    public string FullPath { get; }

    public string FileAccessPath => FullPath;

    public bool IsEmpty => FullPath.Length == 0;

    public FileSystemPath Parent => new FileSystemPath(Path.GetDirectoryName(FullPath) ?? "");

    public FileSystemPath Directory => Parent;

    public bool IsAbsolute => !IsEmpty && Path.IsPathRooted(FullPath);

    public bool IsValidOnCurrentOS => !IsEmpty && FullPath.IndexOfAny(Path.GetInvalidPathChars()) < 0;

    /// <summary>Returns <see cref="Empty"/> for null, empty or malformed text.</summary>
    public static FileSystemPath TryParse(string? path)
    {
      if (string.IsNullOrWhiteSpace(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0) return Empty;
      return new FileSystemPath(path);
    }

    public static FileSystemPath Parse(string path) =>
      TryParse(path) is { IsEmpty: false } p ? p : throw new ArgumentException($"Invalid path '{path}'");

    public static FileSystemPath operator /(FileSystemPath dir, string relative) =>
      new FileSystemPath(Path.Combine(dir.FullPath, relative.Replace('\\', Path.DirectorySeparatorChar)));

    public static FileSystemPath operator /(FileSystemPath dir, RelativePath relative) => dir / relative.Path;

    public bool ExistsFile => !IsEmpty && File.Exists(FullPath);

    public void Delete()
    {
      if (File.Exists(FullPath)) File.Delete(FullPath);
      else if (System.IO.Directory.Exists(FullPath)) System.IO.Directory.Delete(FullPath, true);
    }

    public void WriteAllBytes(byte[] bytes) => File.WriteAllBytes(FullPath, bytes);

    public void WriteAllText(string text) => File.WriteAllText(FullPath, text);

    public override string ToString() => FullPath;
  }
}
