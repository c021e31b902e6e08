// Stand-in for the host metadata reader's method body reader; System.Reflection.Metadata reads the image.
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.IL.Visitor;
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

    public IMethodBody GetMethodBody(IMetadataMethod method)
    {
      if (method is not MetadataMethod { RelativeVirtualAddress: not 0 } definition || Assembly is not MetadataAssembly assembly)
        return null;
      var block = myPeReader.GetMethodBody(definition.RelativeVirtualAddress);
      var locals = block.LocalSignature.IsNil
        ? System.Array.Empty<IMetadataType>()
        : assembly.MetadataAccess.Reader.GetStandaloneSignature(block.LocalSignature).DecodeLocalSignature(new SignatureTypes(assembly), null).ToArray();
      var handlers = block.ExceptionRegions.Select(r => (IMethodBodyExceptionHandler) new Handler(r.TryOffset, r.TryLength, r.HandlerOffset, r.HandlerLength)).ToArray();
      return new Body(method, ILDecoder.Decode(block.GetILBytes()), locals, handlers);
    }

    public void Dispose() => myPeReader.Dispose();

    private sealed record Body(IMetadataMethod Method, Instruction[] Instructions, IMetadataType[] LocalVariables, IMethodBodyExceptionHandler[] ExceptionHandlers) : IMethodBody;

    private sealed record Handler(int TryOffset, int TryLength, int HandlerOffset, int HandlerLength) : IMethodBodyExceptionHandler;
  }
}
