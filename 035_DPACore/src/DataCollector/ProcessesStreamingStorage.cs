/*
 * Creates a temporary streaming file, writes a short signature header into it, and maps it as
 * memory-mapped storage with one global section. A single caller can take that section. When the
 * constructor's lifetime ends, the file handle and the file are released. The storage lifetime is
 * disposed then too, unless the section was taken; in that case the taker's lifetime ends it.
 */
using System;
using System.IO;
using Microsoft.Win32.SafeHandles;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.DataCollector;

public class ProcessesStreamingStorage {
  private const int MmsDirectoryHeaderAlignment = 8;
  private static readonly ILogger ourLogger = Logger.GetLogger<ProcessesStreamingStorage>();

  private StorageWithLifetime? myStorageWithLifetime;
  private readonly FileSystemPath myStorageFilePath;

  public ProcessesStreamingStorage(Lifetime lifetime) {
    var fileInfo = StreamingHandleFactory.CreateStreamingHandle(FileSystemPath.Parse(Path.GetTempPath()));
    StorageFileHandle = fileInfo.Handle;
    myStorageFilePath = fileInfo.Path;
    ourLogger.Verbose($"Stroage created on {myStorageFilePath}");
    lifetime.OnTermination(() => {
      ourLogger.Verbose($"Stroage disposed on {myStorageFilePath}");
      myStorageWithLifetime?.LifetimeDefinition.Dispose();
      StorageFileHandle.Dispose();
      StreamingHandleFactory.UnlinkStreamingFile(myStorageFilePath);
    });

    var definition = Lifetime.Define($"StreamingStorage:{myStorageFilePath}");

    // The handle is wrapped without ownership, so disposing the stream leaves StorageFileHandle
    // open for the mapping below. The header is written before the storage is created.
    using (var fstream = new FileStream(new SafeFileHandle(StorageFileHandle.DangerousGetHandle(), ownsHandle: false), FileAccess.Write)) {
      using (var writer = new BinaryWriter(fstream)) {
        // Writes a 2-byte tag and a 4-byte tag in little-endian order, six bytes in all.
        writer.Write((ushort)('s' | 'i' << 8));
        writer.Write((uint)'F' | (uint)'T' << 8 |
                     (uint)'E' << 16 | (uint)'M' << 24);
        writer.Flush();
      }
    }

    var mmsContainer = MemoryMappedStorageFactory.Create(definition.Lifetime, StorageFileHandle, MmsDirectoryHeaderAlignment);
    // The global section is 5 * 4096 = 20 480 bytes and lives on the storage's own lifetime, not
    // the constructor's.
    var globalSection = mmsContainer.CreateSection(definition.Lifetime, 5 * 4096);
    myStorageWithLifetime = new(globalSection, definition);
  }

  public IMemoryMappedSection TakeGlobalSection(Lifetime lifetime) {
    // The section can be taken only once: the field is cleared below, so a second call throws.
    if (myStorageWithLifetime is null) {
      throw new ApplicationException($"Storage:{myStorageFilePath} is already taken");
    }

    var (section, definition) = myStorageWithLifetime.Value;
    // The caller's lifetime now ends the storage. Clearing the field keeps the constructor's
    // termination handler from disposing it as well.
    lifetime.OnTermination(() => { definition.Terminate(); });
    myStorageWithLifetime = default;
    return section;
  }

  public SafeFileHandle StorageFileHandle { get; }

  private record struct StorageWithLifetime(IMemoryMappedSection GlobalSection, LifetimeDefinition LifetimeDefinition);
}
