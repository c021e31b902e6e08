// Stand-in for the platform's relative path.
namespace JetBrains.Util
{
  public sealed class RelativePath
  {
    private RelativePath(string path) => Path = path;

    public string Path { get; }

    public static explicit operator RelativePath(string path) => new RelativePath(path);

    public override string ToString() => Path;
  }
}
