/*
 * Runs metadata readers against two kinds of input: this test assembly's own metadata, read
 * through PEReader, and one-row module tables built with MetadataBuilder that carry a generation
 * and edit-and-continue ids. The resolution test expects an import to resolve to a type by full
 * name or by a type token, and to NullType.Instance otherwise. The delta test chains ApplyDelta
 * calls and counts MetadataChanged firings to see which deltas are accepted.
 */
using System;
using System.IO;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.MetadataAndPdb;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Access.ILReader;
using JetBrains.Metadata.EditAndContinue;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl;

namespace Debugger.Common.Tests
{
  public class MetadataTests
  {
    /// <summary>
    /// Each call opens a new read stream over this test assembly's file.
    /// </summary>
    private sealed class FileLocation : IAssemblyLocation
    {
      public Stream OpenForReading() => File.OpenRead(typeof(MetadataTests).Assembly.Location);
    }

    /// <summary>
    /// Copies the metadata block out of the PE image; the using disposes the reader and, with it,
    /// the file stream.
    /// </summary>
    private static byte[] OwnMetadata()
    {
      using var pe = new PEReader(File.OpenRead(typeof(MetadataTests).Assembly.Location));
      return System.Linq.Enumerable.ToArray(pe.GetMetadata().GetContent());
    }

    /// <summary>
    /// generation goes into the module row, and encId and encBaseId fill its EncId and EncBaseId
    /// columns. The delta test makes each accepted delta's encBaseId equal to the previous
    /// metadata's encId.
    /// </summary>
    private static byte[] ModuleMetadata(int generation, Guid encId, Guid encBaseId)
    {
      var builder = new MetadataBuilder();
      builder.AddModule(generation, builder.GetOrAddString("m.dll"), builder.GetOrAddGuid(Guid.NewGuid()),
        builder.GetOrAddGuid(encId), builder.GetOrAddGuid(encBaseId));
      var blob = new BlobBuilder();
      new MetadataRootBuilder(builder).Serialize(blob, 0, 0);
      return blob.ToArray();
    }

    [Fact]
    public void ImportResolvesTypeByNameOrTypeTokenOnly()
    {
      var assembly = new MetadataAssembly(ILReaderMetadataAccess.FromBytes(OwnMetadata()), new FileLocation());
      var byName = new ManagedImport(null, null, typeof(MetadataTests).FullName, default);
      var byToken = new ManagedImport(null, null, null, new MetadataToken((uint) typeof(MetadataTests).MetadataToken));
      // A real token, but of a method rather than a type; it resolves to NullType.Instance.
      var methodToken = new ManagedImport(null, null, null, new MetadataToken((uint) typeof(MetadataTests).GetMethod(nameof(OwnMetadata), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).MetadataToken));

      Assert.Equal(typeof(MetadataTests).FullName, byName.TryResolveType(assembly).FullName);
      Assert.Equal(typeof(MetadataTests).FullName, byToken.TryResolveType(assembly).FullName);
      Assert.Same(NullType.Instance, methodToken.TryResolveType(assembly));
      // An alias and a namespace with no type name or token resolve to no type.
      Assert.Same(NullType.Instance, new ManagedImport("A", "N", null, default).TryResolveType(assembly));
    }

    [Fact]
    public void DeltaAppliesOnlyOnTopOfTheGenerationItWasBuiltFrom()
    {
      var baseId = Guid.NewGuid();
      var assembly = new MetadataAssembly(ILReaderMetadataAccess.FromBytes(ModuleMetadata(0, baseId, Guid.Empty)), new FileLocation());
      var image = File.ReadAllBytes(typeof(MetadataTests).Assembly.Location);
      var metadata = new DebuggerModuleMetadata(assembly, image, true, new FileLocation(), null);
      var fired = 0;
      metadata.MetadataChanged.Advise(JetBrains.Lifetimes.Lifetime.Eternal, _ => fired++);

      // Both ids are fresh, so the base matches nothing: no event fires, the metadata stays a full
      // assembly and Bytes is still the original image.
      metadata.ApplyDelta(ModuleMetadata(1, Guid.NewGuid(), Guid.NewGuid()));
      Assert.Equal((0, true), (fired, metadata.IsFullAssembly));
      Assert.Same(image, metadata.Bytes);

      var firstId = Guid.NewGuid();
      // The base id equals the generation-0 EncId, so one event fires and IsFullAssembly turns
      // false. The first four bytes show Bytes now holds raw metadata rather than the PE image.
      metadata.ApplyDelta(ModuleMetadata(1, firstId, baseId));
      Assert.Equal((1, false), (fired, metadata.IsFullAssembly));
      Assert.Equal(firstId, ((IEncMetadataAccess) metadata.MetadataAssembly.MetadataAccess).EncId);
      Assert.Equal("BSJB", System.Text.Encoding.ASCII.GetString(metadata.Bytes, 0, 4));

      // Chains from firstId, so this second delta is accepted too; afterwards the body reader
      // cookie carries no reader.
      metadata.ApplyDelta(ModuleMetadata(2, Guid.NewGuid(), firstId));
      Assert.Equal(2, fired);
      using (var cookie = metadata.CreateImageBodyReader())
        Assert.Null(cookie.Reader);
    }
  }
}
