// Stand-in for the host metadata reader's provider of assemblies' metadata; System.Reflection.Metadata reads each file.
using System.IO;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using JetBrains.Metadata.Access;
using JetBrains.Util;

namespace JetBrains.Metadata.Reader.Impl
{
  public class MetadataProvider
  {
    public IMetadataAccess GetFromFile(VirtualFileSystemPath path) => new FileAccess(new PEReader(File.OpenRead(path.FullPath)));

    /// <summary>Null when the file is missing or holds no .NET metadata.</summary>
    public IMetadataAccess TryGetFromAssemblyLocation(JetBrains.Metadata.Reader.API.AssemblyLocation location)
    {
      if (!File.Exists(location.Path.FullPath)) return null;
      var pe = new PEReader(File.OpenRead(location.Path.FullPath));
      if (pe.HasMetadata) return new FileAccess(pe);
      pe.Dispose();
      return null;
    }

    private sealed class FileAccess : IMetadataAccess
    {
      private readonly PEReader myPeReader;

      public FileAccess(PEReader peReader)
      {
        myPeReader = peReader;
        Reader = myPeReader.GetMetadataReader();
      }

      public MetadataReader Reader { get; }

      public void Dispose() => myPeReader.Dispose();
    }
  }
}
