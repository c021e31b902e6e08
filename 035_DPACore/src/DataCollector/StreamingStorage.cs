/*
 * Owns one streaming file together with the memory-mapped storage built over it, and decides when
 * the file is released. Each live lifetime passed to the constructor or LockSession counts as a
 * holder. When the last holder ends, an internal deletion lifetime closes the handle, ends the
 * storage if nobody took it, and unlinks the file unless snapshot ownership was taken. TakeStorage
 * hands the storage to a single caller, whose lifetime then ends it, while OpenReadWrite opens
 * further views on the same handle.
 */
using System;
using System.IO;
using System.Threading;
using DPA.Core.Session;
using JetBrains.Annotations;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Util.Logging;
using Microsoft.Win32.SafeHandles;

namespace DPA.Core.DataCollector;

public class StreamingStorage : IStreamingStorage
{
  /// <summary>
  /// Alignment in bytes passed to every MemoryMappedStorageFactory call here: 8, the size of a
  /// UInt64.
  /// </summary>
  private const int MmsDirectoryHeaderAlignment = sizeof(UInt64);

  public SafeFileHandle     StorageFileHandle { get; }
  public JetBrains.Util.FileSystemPath StorageFilePath   { get; }

  /// <summary>
  /// Pairs the storage with the definition that ends it, so whoever ends up owning the storage can
  /// terminate it.
  /// </summary>
  private record struct StorageWithLifetime(IMemoryMappedStorage Storage, LifetimeDefinition LifetimeDefinition);

  private       StorageWithLifetime? myStorageWithLifetime;
  private readonly LifetimeDefinition myFileDeletionLifetime;
  /// <summary>
  /// Number of live holder lifetimes, changed with Interlocked so that concurrent terminations each
  /// count exactly once.
  /// </summary>
  private int myTerminationCount;

  private static readonly JetBrains.Util.ILogger ourLogger = Logger.GetLogger<StreamingStorage>();

  public static StreamingStorage OpenExisting(Lifetime lifetime, JetBrains.Util.FileSystemPath storagePath)
  {
    // Shared for reading only, so no other writer can open the file while this handle is open.
    var handle = storagePath.OpenFileHandle(FileMode.Open, FileAccess.ReadWrite, FileShare.Read, JetBrains.Interop.WinApi.Constants.FILE_ATTRIBUTE_NORMAL);
    var fileInfo = new StreamingHandleFactory.FileInfo(handle, storagePath);
    return new StreamingStorage(lifetime, fileInfo, OpenExistingMemoryMappedStorage);
  }

  public StreamingStorage(Lifetime lifetime)
    : this(lifetime, StreamingHandleFactory.CreateStreamingHandle(JetBrains.Util.FileSystemPath.Parse(Path.GetTempPath(), JetBrains.Util.FileSystemPathInternStrategy.INTERN) / "DPA", ext: "dtp"), CreateNewMemoryMappedStorage)
  { }

  private StreamingStorage(Lifetime lifetime, StreamingHandleFactory.FileInfo fileInfo, Func<Lifetime, SafeFileHandle, IMemoryMappedStorage> mmsFactory)
  {
    myOwnsFile = true;
    StorageFileHandle = fileInfo.Handle;
    StorageFilePath = fileInfo.Path;
    myFileDeletionLifetime = new LifetimeDefinition();
    // The constructor's lifetime becomes the first holder; if it is already dead, no holder is
    // counted.
    ExtendTerminationLifetime(lifetime);

    ourLogger.Verbose($"Stroage created on {StorageFilePath}");

    myFileDeletionLifetime.Lifetime.OnTermination(() =>
    {
      ourLogger.Verbose($"Stroage disposed on {StorageFilePath}");

      // This is null once TakeStorage has handed the storage out, in which case the taker's
      // lifetime ends it instead.
      myStorageWithLifetime?.LifetimeDefinition.Dispose();
      StorageFileHandle.Dispose();
      if (myOwnsFile)
        StreamingHandleFactory.UnlinkStreamingFile(StorageFilePath);
    });

    // storage lifetime is attach to file created for it; file has unique name
    var storageLifetime = Lifetime.Define(string.Format("StreamingStorage:{0}", StorageFilePath));

    var storage = mmsFactory(storageLifetime.Lifetime, fileInfo.Handle);
    myStorageWithLifetime = new StorageWithLifetime(storage, storageLifetime);
  }

  private void ExtendTerminationLifetime(Lifetime lifetime)
  {
    // Dead lifetimes are ignored, as is any extension after the file was released, so the counter
    // cannot revive a terminated file.
    if (!lifetime.IsAlive) return;
    if (!myFileDeletionLifetime.Lifetime.IsAlive) return;

    var counter = Interlocked.Increment(ref myTerminationCount);
    ourLogger.Verbose($"Extending storage lifetime, new count: {counter}. {StorageFilePath}");
    lifetime.OnTermination(OnOuterLifetimeTerminated);
  }

  private void OnOuterLifetimeTerminated()
  {
    var counter = Interlocked.Decrement(ref myTerminationCount);
    ourLogger.Verbose($"One of lifetimes was terminated left: {counter}. {StorageFilePath}");

    // For example, the constructor lifetime plus one LockSession give a count of 2; the first
    // ending leaves 1, and only the second releases the file.
    if (counter <= 0)
    {
      ourLogger.Verbose($"Terminating storage lifetime: {StorageFilePath}");
      // no more storages alive, no sources. Terminate storage lifetime
      myFileDeletionLifetime.Terminate();
    }
  }

  private static IMemoryMappedStorage OpenExistingMemoryMappedStorage(Lifetime storageLifetime, SafeFileHandle storageFileHandle)
  {
    return MemoryMappedStorageFactory.OpenReadWrite(storageLifetime, storageFileHandle, MmsDirectoryHeaderAlignment);
  }

  private static IMemoryMappedStorage CreateNewMemoryMappedStorage(Lifetime storageLifetime, SafeFileHandle stoarageFileHandle)
  {
    // The wrapper does not own the handle, so disposing the stream and writer leaves
    // StorageFileHandle open for the storage created below.
    using (var fs = new FileStream(new SafeFileHandle(stoarageFileHandle.DangerousGetHandle(), false), FileAccess.Write))
    {
      using (var writer = new BinaryWriter(fs))
      {
        // Writes a 2-byte and then a 4-byte header value at the start of the new file before the
        // storage is created over it.
        writer.Write((UInt16)0x6973);
        writer.Write((UInt32)0x4D455444);
        writer.Flush();
      }
    }

    // now create MMS for a newly created MMS file
    return MemoryMappedStorageFactory.Create(storageLifetime, stoarageFileHandle, MmsDirectoryHeaderAlignment);
  }

  private bool myOwnsFile;

  public void TakeSnapshotFileOwnership()
  {
    // when outputFile specified - mms must act like snapshot
    // and disables file delete on close
    // after switch writer to the snapshot mode underlying file
    // would not be deleted when writer will be closed.
    myOwnsFile = false;
    // Without clearing the Windows disposition, closing the handle would still delete the file
    // even though myOwnsFile is now false.
    StreamingHandleFactory.SetDeleteOnClose(StorageFileHandle, false);
  }

  public IMemoryMappedStorage TakeStorage(Lifetime lifetime)
  {
    // The storage can be taken only once; a second call finds null and throws.
    if (myStorageWithLifetime == null)
      throw new ApplicationException($"Storage:{StorageFilePath} is already taken");

    var lifetimeDefinition = myStorageWithLifetime.Value.LifetimeDefinition;
    var storage = myStorageWithLifetime.Value.Storage;

    // From here on, the caller's lifetime, not the file-deletion lifetime, ends the storage.
    lifetime.OnTermination(() =>
    {
      lifetimeDefinition.Terminate();
    });

    myStorageWithLifetime = null;
    return storage;
  }

  public static IMemoryMappedStorage OpenReadWrite(Lifetime lifetime, SafeFileHandle handle)
  {
    return MemoryMappedStorageFactory.OpenReadWrite(lifetime, handle, MmsDirectoryHeaderAlignment);
  }

  public IMemoryMappedStorage OpenReadWrite(Lifetime lifetime)
  {
    return OpenReadWrite(lifetime, StorageFileHandle);
  }

  public void LockSession(Lifetime holdLifetime)
  {
    ExtendTerminationLifetime(holdLifetime);
  }
}
