using System.Collections.Generic;
using System.IO;
using System.Reflection.Metadata;
using System.Threading.Tasks;
using JetBrains.Util;

namespace Debugger.Common.ManagedSymbols
{
  /// <summary>
  /// Reads the source document names that the portable PDBs of a folder (and its subfolders) hold.
  /// </summary>
  public static class ManagedSymbolReaderUtil
  {
    /// <summary>
    /// Files that are not portable PDBs are skipped.
    /// </summary>
    public static Task<IEnumerable<string>> GetAllDocumentNamesForDirectoryAsync(FileSystemPath directory)
    {
      return Task.Run<IEnumerable<string>>(() =>
      {
        var names = new List<string>();
        foreach (var pdb in Directory.EnumerateFiles(directory.FullPath, "*.pdb", SearchOption.AllDirectories))
        {
          try
          {
            using var stream = File.OpenRead(pdb);
            using var provider = MetadataReaderProvider.FromPortablePdbStream(stream);
            var reader = provider.GetMetadataReader();
            foreach (var handle in reader.Documents)
              names.Add(reader.GetString(reader.GetDocument(handle).Name));
          }
          catch (System.BadImageFormatException)
          {
          }
        }
        return names;
      });
    }
  }
}
