// Stand-in for the platform's immutable file item used by build steps: the bytes of a file read once.
using System.IO;

namespace JetBrains.Util.Storage
{
  public sealed class ImmutableFileItem
  {
    private ImmutableFileItem(FileSystemPath origin, byte[] bytes)
    {
      Origin = origin;
      Bytes = bytes;
    }

    public FileSystemPath Origin { get; }

    public byte[] Bytes { get; }

    public static ImmutableFileItem CreateFromBytes(FileSystemPath origin, byte[] bytes) => new ImmutableFileItem(origin, bytes);

    public static ImmutableFileItem CreateFromDisk(FileSystemPath path) => new ImmutableFileItem(path, File.ReadAllBytes(path.FullPath));
  }
}
