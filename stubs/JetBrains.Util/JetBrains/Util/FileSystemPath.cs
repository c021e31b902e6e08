// Stand-in for the platform's file system path: an absolute or relative path with file helpers.
using System;
using System.IO;
using System.Linq;

namespace JetBrains.Util
{
  public sealed class FileSystemPath
  {
    public static readonly FileSystemPath Empty = new FileSystemPath("");

    private FileSystemPath(string path) => FullPath = path;

    public string FullPath { get; }

    public string FileAccessPath => FullPath;

    public bool IsEmpty => FullPath.Length == 0;

    public bool IsNotEmpty => !IsEmpty;

    public string Name => Path.GetFileName(FullPath);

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

    public static FileSystemPath TryParse(string? path, FileSystemPathInternStrategy internStrategy) => TryParse(path);

    public enum Existence
    {
      Missing,
      Existing
    }

    /// <summary>Whether a file or folder is at this path.</summary>
    public Existence Exists => ExistsFile || ExistsDirectory ? Existence.Existing : Existence.Missing;

    public static FileSystemPath Parse(string path) =>
      TryParse(path) is { IsEmpty: false } p ? p : throw new ArgumentException($"Invalid path '{path}'");

    public static FileSystemPath operator /(FileSystemPath dir, string relative) =>
      new FileSystemPath(Path.Combine(dir.FullPath, relative.Replace('\\', Path.DirectorySeparatorChar)));

    public static FileSystemPath operator /(FileSystemPath dir, RelativePath relative) => dir / relative.Path;

    public bool ExistsDirectory => !IsEmpty && System.IO.Directory.Exists(FullPath);

    public void CreateDirectory() => System.IO.Directory.CreateDirectory(FullPath);

    public void DeleteFile() => File.Delete(FullPath);

    /// <summary>The attributes (Windows' FILE_ATTRIBUTE_*) are not applied.</summary>
    public Microsoft.Win32.SafeHandles.SafeFileHandle OpenFileHandle(FileMode mode, FileAccess access, FileShare share, uint attributes) =>
#if NETFRAMEWORK
      new FileStream(FullPath, mode, access, share).SafeFileHandle;
#else
      File.OpenHandle(FullPath, mode, access, share);
#endif

    public bool ExistsFile => !IsEmpty && File.Exists(FullPath);

    public DateTime FileModificationTimeUtc => File.GetLastWriteTimeUtc(FullPath);

    public static FileSystemPath Parse(string path, FileSystemPathInternStrategy internStrategy) => Parse(path);

    public string NameWithoutExtension => Path.GetFileNameWithoutExtension(FullPath);

    /// <summary>This path relative to the folder <paramref name="basePath"/>.</summary>
    public RelativePath MakeRelativeTo(FileSystemPath basePath)
    {
      var folder = new Uri(Path.GetFullPath(basePath.FullPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
      return Uri.UnescapeDataString(folder.MakeRelativeUri(new Uri(Path.GetFullPath(FullPath))).ToString());
    }

    public FileSystemPath Combine(string relative) => this / relative;

    public FileSystemPath ChangeExtension(string extension) => IsEmpty ? this : new FileSystemPath(Path.ChangeExtension(FullPath, extension));

    public FileSystemPath ChangeExtension(string extension, FileSystemPathInternStrategy internStrategy) => ChangeExtension(extension);

    /// <summary>A relative path is put under <paramref name="basePath"/>; an absolute one stays as it is.</summary>
    public FileSystemPath MakeAbsoluteBasedOn(FileSystemPath basePath) => IsAbsolute ? this : basePath / FullPath;

    /// <summary>True when this path is <paramref name="other"/> or a folder that holds it.</summary>
    public bool IsPrefixOf(FileSystemPath other)
    {
      if (IsEmpty || other == null || other.IsEmpty) return false;
#if NETFRAMEWORK
      var self = Path.GetFullPath(FullPath).TrimEnd(Path.DirectorySeparatorChar);
#else
      var self = Path.TrimEndingDirectorySeparator(Path.GetFullPath(FullPath));
#endif
      var path = Path.GetFullPath(other.FullPath);
      return path == self || path.StartsWith(self + Path.DirectorySeparatorChar, StringComparison.Ordinal);
    }

    public FileSystemPath[] GetChildFiles(string mask = "*") =>
      ExistsDirectory ? Array.ConvertAll(System.IO.Directory.GetFiles(FullPath, mask), f => new FileSystemPath(f)) : Array.Empty<FileSystemPath>();

    /// <summary>The files named like the mask in this folder (and below it, with RecurseIntoSubdirectories).</summary>
    public FileSystemPath[] GetChildFiles(string mask, PathSearchFlags flags) =>
      ExistsDirectory
        ? Array.ConvertAll(System.IO.Directory.GetFiles(FullPath, mask,
            (flags & PathSearchFlags.RecurseIntoSubdirectories) != 0 ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly), f => new FileSystemPath(f))
        : Array.Empty<FileSystemPath>();

    /// <summary>The files and folders in this folder (and below it, with RecurseIntoSubdirectories), matching the mask (all for null), relative to it.</summary>
    public FileSystemPathEntry[] GetChildren(string? mask, PathSearchFlags flags) =>
      ExistsDirectory
        ? System.IO.Directory.GetFileSystemEntries(FullPath, mask ?? "*",
            (flags & PathSearchFlags.RecurseIntoSubdirectories) != 0 ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
          .Select(p => new FileSystemPathEntry(new FileSystemPath(p), new FileSystemPath(p).MakeRelativeTo(this))).ToArray()
        : new FileSystemPathEntry[0];

    public VirtualFileSystemPath ToVirtualFileSystemPath() => new VirtualFileSystemPath(this);

    public string QuoteIfNeeded() => FullPath.IndexOf(' ') >= 0 ? "\"" + FullPath + "\"" : FullPath;

    public override bool Equals(object obj) => obj is FileSystemPath other && other.FullPath == FullPath;

    public override int GetHashCode() => FullPath.GetHashCode();

    public void Delete()
    {
      if (File.Exists(FullPath)) File.Delete(FullPath);
      else if (System.IO.Directory.Exists(FullPath)) System.IO.Directory.Delete(FullPath, true);
    }

    public void WriteAllBytes(byte[] bytes) => File.WriteAllBytes(FullPath, bytes);

    public byte[] ReadAllBytes() => File.ReadAllBytes(FullPath);

    /// <summary>Reads the file through <paramref name="read"/>, closing it after.</summary>
    public T ReadStream<T>(Func<Stream, T> read)
    {
      using var stream = File.OpenRead(FullPath);
      return read(stream);
    }

    /// <summary>Copies the file to <paramref name="target"/>, making its folder; an existing target is not overwritten.</summary>
    public void Copy(FileSystemPath target)
    {
      System.IO.Directory.CreateDirectory(target.Parent.FullPath);
      File.Copy(FullPath, target.FullPath);
    }

    public void WriteAllText(string text) => File.WriteAllText(FullPath, text);

    public void WriteAllText(string text, System.Text.Encoding encoding) => File.WriteAllText(FullPath, text, encoding);

    /// <summary>The text and the encoding it was read with (from its byte order mark, UTF-8 without one).</summary>
    public TextWithEncoding ReadAllText2()
    {
      using var reader = new StreamReader(FullPath, new System.Text.UTF8Encoding(false), true);
      var text = reader.ReadToEnd();
      return new TextWithEncoding(text, reader.CurrentEncoding);
    }

    public FileSystemPathEntry[] GetDirectoryEntries() =>
      ExistsDirectory ? System.IO.Directory.GetFileSystemEntries(FullPath).Select(p => new FileSystemPathEntry(new FileSystemPath(p))).ToArray() : new FileSystemPathEntry[0];

    public bool StartsWith(FileSystemPath prefix) => prefix.IsPrefixOf(this);

    public string PathWithCurrentPlatformSeparators() => FullPath.Replace(Path.DirectorySeparatorChar == '/' ? '\\' : '/', Path.DirectorySeparatorChar);

    public override string ToString() => FullPath;
  }
}
