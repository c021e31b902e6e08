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

    /// <summary>A metadata block, or a whole assembly image ("MZ") whose metadata block is read.</summary>
    public static ILReaderMetadataAccess FromBytes(byte[] metadata)
    {
      if (metadata.Length < 2 || metadata[0] != (byte) 'M' || metadata[1] != (byte) 'Z')
        return new ILReaderMetadataAccess(metadata);
      using var pe = new System.Reflection.PortableExecutable.PEReader(ImmutableArray.Create(metadata));
      return new ILReaderMetadataAccess(System.Linq.ImmutableArrayExtensions.ToArray(pe.GetMetadata().GetContent()));
    }
  }
}
