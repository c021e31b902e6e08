// Stand-in for the host metadata reader's method body reader; System.Reflection.Metadata reads the image.
using System.IO;
using System.Reflection.PortableExecutable;
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Reader.Impl
{
  public class ImageBodyReader : IImageBodyReader
  {
    private readonly PEReader myPeReader;

    public ImageBodyReader(IMetadataAssembly assembly, Stream stream)
    {
      Assembly = assembly;
      myPeReader = new PEReader(stream, PEStreamOptions.LeaveOpen);
    }

    public IMetadataAssembly Assembly { get; }

    public void Dispose() => myPeReader.Dispose();
  }
}
