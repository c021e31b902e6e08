// Stands in for the utility library's relative path with back slashes (as registry key paths are written).
namespace JetBrains.Util
{
  public sealed class BackSlashSeparatedRelativePath
  {
    private BackSlashSeparatedRelativePath(string path) => Path = path;

    public string Path { get; }

    public static BackSlashSeparatedRelativePath Parse(string path) => new(path.Replace('/', '\\').Trim('\\'));

    public override string ToString() => Path;
  }
}
