// Stand-in for the host metadata reader's access over a metadata block in memory; System.Reflection.Metadata reads it.
using System;
using System.Collections.Immutable;
using System.Reflection.Metadata;
using JetBrains.Metadata.EditAndContinue;

namespace JetBrains.Metadata.Access.ILReader
{
  public class ILReaderMetadataAccess : IEncMetadataAccess
  {
    private readonly MetadataReaderProvider myProvider;

    private ILReaderMetadataAccess(byte[] metadata)
    {
      Bytes = metadata;
      myProvider = MetadataReaderProvider.FromMetadataImage(ImmutableArray.Create(metadata));
      Reader = myProvider.GetMetadataReader();
    }

    public byte[] Bytes { get; }
    public MetadataReader Reader { get; }

    public int Generation => Reader.GetModuleDefinition().Generation;
    public Guid EncId => Reader.GetGuid(Reader.GetModuleDefinition().GenerationId);
    public Guid EncBaseId => Reader.GetGuid(Reader.GetModuleDefinition().BaseGenerationId);

    public static ILReaderMetadataAccess FromBytes(byte[] metadata) => new ILReaderMetadataAccess(metadata);
  }
}
