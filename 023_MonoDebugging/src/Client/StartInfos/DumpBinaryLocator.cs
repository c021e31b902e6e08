/*
 * Finds a PE binary that matches a file name, a COFF timestamp and an image size, and keeps a copy
 * in a temp cache. The search first tries the cache folders using an index path. Next it
 * recursively scans the default folders, which are the detected .NET installation folders plus any
 * added ones. Last, it asks the symbol file locator. A candidate is accepted only if its PE
 * headers match both the size and the timestamp, and a file found outside the own cache is copied
 * there so later lookups succeed at the first step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Collections.Synchronized;
using JetBrains.Metadata.Utils;
using JetBrains.Metadata.Utils.PE;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Microsoft.Diagnostics.Runtime;

namespace Mono.Debugging.Client.StartInfos
{
  public class DumpBinaryLocator
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<DumpBinaryLocator>();

    private static readonly FileSystemPath ourCacheFolder =
      FileSystemDefinition.GetTempPath() / "ExampleVendor" / "Debugger" / "BinariesCache";

    private readonly IFileLocator mySymbolLocator;

    /// <summary>
    /// These folders are checked in this order; only the first entry is also the folder where
    /// CacheFileIfNeeded writes copies.
    /// </summary>
    private readonly FileSystemPath[] myCacheLocations =
    {
      ourCacheFolder,
      FileSystemPathEx.ToFileSystemPath(Path.GetTempPath()) / "SymbolCache",
      FileSystemPathEx.ToFileSystemPath(Path.GetTempPath()) / "symbols",
    };

    /// <summary>
    /// Being a set, this ignores duplicate locations added later through AddLocations, which also
    /// filters out empty paths.
    /// </summary>
    private readonly SynchronizedSet<FileSystemPath> myDefaultLocations = new();

    public DumpBinaryLocator(IFileLocator symbolLocator)
    {
      mySymbolLocator = symbolLocator;

      myDefaultLocations.AddRange(DotNetCoreInstallationsDetector.CreateDefaultInstance()
        .GetPossibleInstallationFolders(InteractionContext.Local)
        .Select(x => x.ToNativeFileSystemPath()));
    }

    public void AddLocations(params FileSystemPath[] paths)
    {
      AddLocations((IEnumerable<FileSystemPath>)paths);
    }

    public void AddLocations(IEnumerable<FileSystemPath> paths)
    {
      myDefaultLocations.AddRange(paths.Where(x => x.IsNotEmpty));
    }

    public FileSystemPath TryFindBinary(string fileName, int timestamp, int sizeOfImage)
    {
      var indexPath = GetIndexPath(fileName, timestamp, sizeOfImage);
      return CacheFileIfNeeded(
        TryFindOrDownloadFile(fileName, timestamp, sizeOfImage, indexPath), indexPath);
    }

    private static FileSystemPath CacheFileIfNeeded(FileSystemPath path, string indexPath)
    {
      var cachedSymbol = ourCacheFolder / indexPath;
      // An empty path means nothing was found, and a path that already equals the cache target
      // needs no copy.
      if (path.IsEmpty || cachedSymbol == path) return path;
      try
      {
        path.Copy(cachedSymbol);
        return cachedSymbol;
      }
      catch (Exception ex)
      {
        // If copying throws but the target file exists, that cached file is returned without
        // logging; otherwise the warning is logged and the original path is kept.
        if (cachedSymbol.ExistsFile) return cachedSymbol;

        ourLogger.Warn(ex);
      }

      return path;
    }

    private static string GetIndexPath(string fileName, int buildTimeStamp, int imageSize)
    {
      fileName = Path.GetFileName(fileName).ToLowerInvariant();
      // Timestamp and size are cast to uint and written as hex, with the timestamp padded to 8
      // digits. For example, app.dll with timestamp 0x5F3A1B2C and size 0x1C000 gives
      // app.dll\5f3a1b2c1c000\app.dll.
      return $@"{fileName}\{(uint)buildTimeStamp:x8}{(uint)imageSize:x}\{fileName}";
    }

    private FileSystemPath TryFindOrDownloadFile(string fileName, int timestamp,
      int sizeOfImage, string indexPath)
    {
      foreach (var location in myCacheLocations)
      {
        var path = location / indexPath;
        // Cache entries are checked for existence first; the default locations pass false because
        // GetChildFiles only lists files it actually found.
        if (CheckFile(path, timestamp, sizeOfImage, true)) return path;
      }

      foreach (var location in myDefaultLocations)
      {
        foreach (var path in GetChildFiles(fileName, location))
        {
          if (CheckFile(path, timestamp, sizeOfImage, false)) return path;
        }
      }

      try
      {
        // Any exception from the locator is logged and treated as not found, the same as a null
        // result.
        return mySymbolLocator.FindPEImage(fileName, timestamp, sizeOfImage, false)
               ?.ToFileSystemPath() ?? FileSystemPath.Empty;
      }
      catch (Exception ex)
      {
        ourLogger.Warn(ex);
        return FileSystemPath.Empty;
      }
    }

    private static IList<FileSystemPath> GetChildFiles(string fileName, FileSystemPath location)
    {
      try
      {
        return !location.ExistsDirectory
          ? EmptyArray<FileSystemPath>.Instance
          : location.GetChildFiles(fileName, PathSearchFlags.RecurseIntoSubdirectories);
      }
      catch (Exception exception)
      {
        ourLogger.Error(exception, $"Failed to enumerate location: {location}");
        return EmptyArray<FileSystemPath>.Instance;
      }
    }

    private static bool CheckFile(FileSystemPath file, int timestamp, int sizeOfImage,
      bool checkExists)
    {
      try
      {
        bool ReadStreamLocal(Stream stream)
        {
          var peFile = new PEFile(BinaryReaders.FromStream(stream));
          // Both header fields must equal the requested values; any failure to read or parse the
          // file is logged and counts as a mismatch.
          return peFile.NTHeader.SizeOfImage == sizeOfImage &&
                 peFile.COFFheader.TimeDateStamp == timestamp;
        }

        if (checkExists && !file.ExistsFile) return false;
        return file.ReadStream(ReadStreamLocal);
      }
      catch (Exception exception)
      {
        ourLogger.Error(exception, $"Failed to check file: {file}");
        return false;
      }
    }
  }
}
