/*
 * Keeps an assembly's metadata model and a byte image of it, applies Edit and Continue deltas and
 * hands out image body readers. ApplyDelta swaps in the updated metadata, rewrites Bytes as
 * metadata only and fires MetadataChanged. ImageBodyReaderCookie picks a byte source from that
 * state and ties every stream and reader it makes to a lifetime that ends on Dispose.
 */
using System;
using System.IO;
using Debugger.Common.Utils;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Access.ILReader;
using JetBrains.Metadata.EditAndContinue;
using JetBrains.Metadata.EditAndContinue.Writer;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl;
using JetBrains.Metadata.Utils;
using JetBrains.Metadata.Utils.PE;
using JetBrains.Util;

namespace Debugger.Common.MetadataAndPdb
{
  public class DebuggerModuleMetadata
  {
    public IMetadataAssembly MetadataAssembly { get; private set; }

    public byte[] Bytes { get; private set; }

    /// <summary>
    /// True while Bytes holds the whole assembly image. It turns false once Bytes is rewritten from
    /// the metadata alone.
    /// </summary>
    public bool IsFullAssembly { get; private set; }
    
    [CanBeNull]
    public MetadataHeader MetadataHeader { get; }

    [CanBeNull]
    public FileSystemPath AssemblyPath { get; }

    [NotNull]
    public IAssemblyLocation AssemblyLocation { get; }

    public ISignal<DebuggerModuleMetadata> MetadataChanged { get; } = new Signal<DebuggerModuleMetadata>();

    public DebuggerModuleMetadata(IMetadataAssembly metadataAssembly, byte[] bytes, bool isFullAssembly, [NotNull] IAssemblyLocation assemblyLocation, [CanBeNull] FileSystemPath assemblyPath)
    {
      MetadataAssembly = metadataAssembly;
      Bytes = bytes;
      IsFullAssembly = isFullAssembly;
      AssemblyLocation = assemblyLocation;
      AssemblyPath = assemblyPath;
      // Must be set before the UpdateBytes call below, which writes through this header.
      MetadataHeader = MetadataHelpers.TryGetMetadataHeader(assemblyLocation);

      // For a model already past generation zero, Bytes is rebuilt from the current metadata at
      // once instead of keeping the bytes passed in.
      if (MetadataAssembly.MetadataAccess is IEncMetadataAccess access && access.Generation > 0)
      {
        UpdateBytes();
      }
    }

    public void ApplyDelta([NotNull] byte[] delta)
    {
      if (MetadataAssembly == null)
      {
        throw new InvalidOperationException("MetadataAssembly is null");
      }

      if (!(MetadataAssembly.MetadataAccess is IEncMetadataAccess encMetadataAccess))
      {
        return;
      }

      var deltaAccess = ILReaderMetadataAccess.FromBytes(delta);
      // A delta whose base id differs from the current generation's id is dropped silently, so
      // deltas must be applied in order.
      if (encMetadataAccess.EncId != deltaAccess.EncBaseId)
      {
        return;
      }

      UpdateMetadata(deltaAccess);
      UpdateBytes();
      // Fired only after both the model and Bytes reflect the delta.
      MetadataChanged.Fire(this);
    }

    private void UpdateMetadata(ILReaderMetadataAccess access)
    {
      MetadataAssembly = MetadataEx.ApplyDelta(MetadataAssembly, access, JetFunc<AssemblyNameInfo>.True);
    }

    private void UpdateBytes()
    {
      using (var memoryStream = new MemoryStream())
      using (var bw = new BinaryWriter(memoryStream))
      {
        // Without a header nothing is written, so Bytes becomes an empty array.
        if (MetadataHeader != null)
        {
          MetadataWriter.WriteMetadata(MetadataHeader, MetadataAssembly.MetadataAccess, bw);
        }
        else
        {
          ILoggerEx.Warn(ourLogger, "Trying to apply delta to metadata where we failed to read Metadata header.");
        }

        Bytes = memoryStream.ToArray();
        IsFullAssembly = false;
      }
    }

    public ImageBodyReaderCookie CreateImageBodyReader()
    {
      return new ImageBodyReaderCookie(this);
    }

    private static readonly ILogger ourLogger = Logging.Logger.GetLogger<DebuggerModuleMetadata>();
  }

  public class ImageBodyReaderCookie : IDisposable
  {
    private readonly DebuggerModuleMetadata myMetadata;
    private readonly LifetimeDefinition myDef;
    private readonly Lazy<IImageBodyReader> myLazyReader;

    [CanBeNull]
    public IImageBodyReader Reader => myLazyReader.Value;

    public ImageBodyReaderCookie(DebuggerModuleMetadata metadata)
    {
      myMetadata = metadata;
      myDef = new LifetimeDefinition();
      myLazyReader = new Lazy<IImageBodyReader>(TryCreateImageBodyReader);
    }

    private IImageBodyReader TryCreateImageBodyReader()
    {
      // After Dispose the cookie hands out no reader, and Lazy caches that null.
      if (myDef.Lifetime.IsNotAlive)
      {
        return null;
      }

      // Sources are tried in this order: a full image in Bytes; nothing at all for an Edit and
      // Continue model past generation zero; the assembly's own location; and finally a stream
      // opened from AssemblyLocation.
      if (myMetadata.IsFullAssembly)
      {
        var stream = new MemoryStream(myMetadata.Bytes).WithLifetime(myDef.Lifetime);
        return new ImageBodyReader(myMetadata.MetadataAssembly, stream).WithLifetime(myDef.Lifetime);
      }

      if (myMetadata.MetadataAssembly.MetadataAccess is IEncMetadataAccess access && access.Generation != 0)
      {
        return null;
      }

      if (myMetadata.MetadataAssembly.Location != null)
      {
        return myMetadata.MetadataAssembly.CreateImageBodyReader().WithLifetime(myDef.Lifetime);
      }

      var originalAssemblyStream = myMetadata.AssemblyLocation.OpenForReading().WithLifetime(myDef.Lifetime);
      return new ImageBodyReader(myMetadata.MetadataAssembly, originalAssemblyStream).WithLifetime(myDef.Lifetime);
    }

    public void Dispose()
    {
      // Terminating the lifetime disposes whatever streams and reader were created with
      // WithLifetime.
      myDef.Terminate();
    }
  }
}
