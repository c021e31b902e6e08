// Stand-in for the host metadata reader's loader: opens assembly files and reads their metadata without loading them to run.
using System;
using System.IO;
using System.Reflection.PortableExecutable;
using JetBrains.Metadata.Access.ILReader;
using JetBrains.Metadata.Utils;
using JetBrains.Util;
using MetadataAssembly = JetBrains.Metadata.Reader.Impl.MetadataAssembly;

namespace JetBrains.Metadata.Reader.API
{
  public sealed class MetadataLoader : IDisposable
  {
    /// <summary>The folders where references are looked for; this stand-in reads each file alone.</summary>
    public MetadataLoader(VirtualFileSystemPath[] searchPaths)
    {
    }

    /// <summary>Reads the assembly's metadata; null when the file is no .NET assembly.
    /// <paramref name="resolveReference"/> is asked before a reference is loaded; this stand-in loads none.</summary>
    public IMetadataAssembly TryLoadFrom(VirtualFileSystemPath path, Func<AssemblyNameInfo, bool> resolveReference)
    {
      using var pe = new PEReader(File.OpenRead(path.FullPath));
      if (!pe.HasMetadata) return null;
      var metadata = pe.GetMetadata().GetContent();
      return new MetadataAssembly(ILReaderMetadataAccess.FromBytes(System.Linq.ImmutableArrayExtensions.ToArray(metadata)), new AssemblyLocation(path));
    }

    public IMetadataAssembly TryLoadFrom(VirtualFileSystemPath path) => TryLoadFrom(path, _ => false);

    /// <summary>As above; null also when the file is missing or unreadable.</summary>
    public IMetadataAssembly TryLoadFrom(VirtualFileSystemPath path, Func<AssemblyNameInfo, bool> resolveReference, bool loadReferences, object? context)
    {
      try
      {
        return TryLoadFrom(path, resolveReference);
      }
      catch (Exception e) when (e is IOException || e is BadImageFormatException || e is UnauthorizedAccessException)
      {
        return null;
      }
    }

    public void Dispose()
    {
    }
  }
}
