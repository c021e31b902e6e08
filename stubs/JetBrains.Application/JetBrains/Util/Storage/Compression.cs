// Stands in for the platform's archiver: puts files into one zip archive in memory.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace JetBrains.Util.Storage;

public static class Compression
{
  public static ImmutableFileItem ZipCompress(RelativePath whereToSave, IEnumerable<ImmutableFileItem> files, ILogger logger, string description)
  {
    var stream = new MemoryStream();
    using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
      foreach (var file in files)
      {
        using var entry = zip.CreateEntry(file.Origin.Name).Open();
        entry.Write(file.Bytes);
      }
    logger.Info($"Zipped {description} into {whereToSave}.");
    return ImmutableFileItem.CreateFromBytes(FileSystemPath.Parse(whereToSave.Path), stream.ToArray());
  }
}
