// Stand-in for the host metadata reader's method body made of a decoded IL body: its locals read from the assembly's signature.
using System;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Reader.Impl
{
  public sealed class MethodBody : IMethodBody
  {
    public MethodBody(ILMethodBody body, IMetadataMethod method, IMetadataAssembly assembly)
    {
      Method = method;
      Instructions = body.Instructions;
      ExceptionHandlers = body.ExceptionHandlers;
      LocalVariables = body.Header.LocalVarSigToken == 0 || assembly is not MetadataAssembly metadataAssembly
        ? Array.Empty<IMetadataType>()
        : metadataAssembly.MetadataAccess.Reader
          .GetStandaloneSignature(MetadataTokens.StandaloneSignatureHandle((int) (body.Header.LocalVarSigToken & 0x00FFFFFF)))
          .DecodeLocalSignature(new SignatureTypes(metadataAssembly), null).ToArray();
    }

    public IMetadataMethod Method { get; }
    public Instruction[] Instructions { get; }
    public IMetadataType[] LocalVariables { get; }
    public IMethodBodyExceptionHandler[] ExceptionHandlers { get; }
  }
}
