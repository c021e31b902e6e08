// Stand-in for the platform's virtual file system path: here a plain wrapper of a local path.
namespace JetBrains.Util
{
  public sealed class VirtualFileSystemPath
  {
    public VirtualFileSystemPath(FileSystemPath path) => Path = path;

    public FileSystemPath Path { get; }

    public string FullPath => Path.FullPath;

    public static VirtualFileSystemPath Parse(string path, InteractionContext context) => new(FileSystemPath.Parse(path));

    /// <summary>Paths here are all on this machine.</summary>
    public InteractionContext InteractionContext => InteractionContext.Local;

    public bool ExistsFile => Path.ExistsFile;

    public FileSystemPath ToNativeFileSystemPath() => Path;

    public override bool Equals(object obj) => obj is VirtualFileSystemPath other && other.Path.Equals(Path);

    public override int GetHashCode() => Path.GetHashCode();

    public override string ToString() => FullPath;
  }
}
