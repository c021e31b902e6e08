// Stand-in for the platform's relative path.
namespace JetBrains.Util
{
  public sealed class RelativePath : System.IComparable<RelativePath>
  {
    // Either separator may be written; '/' is kept, so equal paths compare equal.
    private RelativePath(string path) => Path = path.Replace('\\', '/');

    public string Path { get; }

    public string FullPath => Path;

    public static implicit operator RelativePath(string path) => new RelativePath(path);

    public static RelativePath Parse(string path) => new RelativePath(path);

    public static RelativePath operator /(RelativePath dir, string name) => new RelativePath(dir.Path.Length == 0 ? name : dir.Path + "/" + name);

    public static RelativePath operator /(RelativePath dir, RelativePath path) => dir / path.Path;

    public int CompareTo(RelativePath? other) => other == null ? 1 : string.CompareOrdinal(Path, other.Path);

    public override bool Equals(object? obj) => obj is RelativePath other && other.Path == Path;

    public override int GetHashCode() => Path.GetHashCode();

    public override string ToString() => Path;
  }
}
