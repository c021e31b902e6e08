// Stand-in for the host metadata reader's PDB helpers; System.Reflection.Metadata reads the PE debug directory.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;

namespace JetBrains.Metadata.Debug.Pdb
{
  public static class PdbUtils
  {
    /// <summary>The portable PDB embedded in the assembly, decompressed; null when there is none or the file can't be read.</summary>
    public static byte[] TryGetDecompressedEmbeddedPortablePdb(FileSystemPath assemblyPath)
    {
      try
      {
        using var pe = new PEReader(File.OpenRead(assemblyPath.FullPath));
        var entry = pe.ReadDebugDirectory().FirstOrDefault(e => e.Type == DebugDirectoryEntryType.EmbeddedPortablePdb);
        if (entry.DataSize == 0) return null;
        using var provider = pe.ReadEmbeddedPortablePdbDebugDirectoryData(entry);
        var reader = provider.GetMetadataReader();
        unsafe
        {
          return new System.ReadOnlySpan<byte>(reader.MetadataPointer, reader.MetadataLength).ToArray();
        }
      }
      catch (System.Exception)
      {
        return null;
      }
    }

    /// <summary>The CodeView entries of the PE debug directory; throws when the image can't be read.</summary>
    public static IReadOnlyList<PdbDebugInfo> GetDebugInfosThrow(IAssemblyLocation location)
    {
      using var pe = new PEReader(location.OpenForReading());
      return pe.ReadDebugDirectory()
        .Where(e => e.Type == DebugDirectoryEntryType.CodeView)
        .Select(e => pe.ReadCodeViewDebugDirectoryData(e))
        .Select(cv => new PdbDebugInfo(cv.Path))
        .ToList();
    }
  }
}
