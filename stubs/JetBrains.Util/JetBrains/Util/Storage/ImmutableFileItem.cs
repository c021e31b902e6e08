// Stand-in for the platform's immutable file item used by build steps: the bytes of a file read once, and its path in the package or folder it goes to.
using System;
using System.IO;
using System.Linq;

namespace JetBrains.Util.Storage
{
  public sealed class ImmutableFileItem : IEquatable<ImmutableFileItem>, IComparable<ImmutableFileItem>
  {
    private ImmutableFileItem(FileSystemPath origin, byte[] bytes, RelativePath relativePath)
    {
      Origin = origin;
      Bytes = bytes;
      RelativePath = relativePath;
    }

    public FileSystemPath Origin { get; }

    public byte[] Bytes { get; }

    public byte[] FileContent => Bytes;

    /// <summary>Where the file goes; its file name until set.</summary>
    public RelativePath RelativePath { get; }

    public static ImmutableFileItem CreateFromBytes(FileSystemPath origin, byte[] bytes) => new ImmutableFileItem(origin, bytes, origin.Name);

    public static ImmutableFileItem CreateFromDisk(FileSystemPath path) => new ImmutableFileItem(path, File.ReadAllBytes(path.FullPath), path.Name);

    public ImmutableFileItem WithRelativePath(RelativePath relativePath) => new ImmutableFileItem(Origin, Bytes, relativePath);

    /// <summary>Equal items go to the same path with the same content, wherever they were read from.</summary>
    public bool Equals(ImmutableFileItem? other) => other != null && other.RelativePath.Equals(RelativePath) && other.Bytes.SequenceEqual(Bytes);

    public override bool Equals(object? obj) => Equals(obj as ImmutableFileItem);

    public override int GetHashCode() => RelativePath.GetHashCode() ^ Bytes.Length;

    public int CompareTo(ImmutableFileItem? other) => other == null ? 1 : RelativePath.CompareTo(other.RelativePath);

    public override string ToString() => RelativePath.ToString();
  }
}
