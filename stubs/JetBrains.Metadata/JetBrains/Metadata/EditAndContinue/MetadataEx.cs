// Stand-in for the host metadata reader's edit-and-continue merge: the assembly moves to the delta's generation.
using System;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Access.ILReader;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl;
using JetBrains.Metadata.Utils;

namespace JetBrains.Metadata.EditAndContinue
{
  public static class MetadataEx
  {
    /// <summary>
    /// No served package merges delta tables, so the types stay those of the base block; the generation and its id
    /// are the delta's.
    /// </summary>
    public static IMetadataAssembly ApplyDelta(IMetadataAssembly assembly, ILReaderMetadataAccess delta,
      Func<AssemblyNameInfo, bool> isReferenceUpdated)
    {
      return new MetadataAssembly(new DeltaAppliedAccess(assembly.MetadataAccess, delta), assembly.Location);
    }

    private sealed class DeltaAppliedAccess : IEncMetadataAccess
    {
      private readonly ILReaderMetadataAccess myDelta;

      public DeltaAppliedAccess(IMetadataAccess baseAccess, ILReaderMetadataAccess delta)
      {
        Reader = baseAccess.Reader;
        myDelta = delta;
      }

      public System.Reflection.Metadata.MetadataReader Reader { get; }
      public int Generation => myDelta.Generation;
      public Guid EncId => myDelta.EncId;
    }
  }
}
