// Stand-in for the host metadata reader's location of an assembly image that a stream gives, such as one in memory.
using System;
using System.IO;
using JetBrains.Util;

namespace JetBrains.Metadata.Reader.API
{
  public sealed class StreamAssemblyLocation : IAssemblyLocation
  {
    private readonly Func<Stream> myOpen;

    /// <summary><paramref name="path"/> names where the image came from; empty or null for one made in memory.</summary>
    public StreamAssemblyLocation(Func<Stream> open, string path)
    {
      myOpen = open;
      Path = string.IsNullOrEmpty(path) ? null : FileSystemPath.TryParse(path).ToVirtualFileSystemPath();
    }

    public VirtualFileSystemPath Path { get; }

    public Stream OpenForReading() => myOpen();
  }
}
