// Stand-in for the host metadata reader's file location of an assembly image.
using System.IO;
using JetBrains.Util;

namespace JetBrains.Metadata.Reader.API
{
  public sealed class AssemblyLocation : IAssemblyLocation
  {
    public AssemblyLocation(VirtualFileSystemPath path) => Path = path;

    public VirtualFileSystemPath Path { get; }

    public VirtualFileSystemPath AssemblyPhysicalPath => Path;

    public Stream OpenForReading() => File.OpenRead(Path.FullPath);

    public override string ToString() => Path.FullPath;
  }
}
