/*
 * Owns a session's storage file through a handle and a path. It can take ownership of the snapshot
 * file, lock the session for a Lifetime and open memory-mapped storage scoped to a Lifetime.
 */
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Microsoft.Win32.SafeHandles;

namespace DPA.Core.Session
{
  public interface IStreamingStorage
  {
    SafeFileHandle StorageFileHandle { get; }
    FileSystemPath StorageFilePath { get; }

    void TakeSnapshotFileOwnership();
    void LockSession(Lifetime holdLifetime);
    
    /// <summary>
    /// TakeStorage and OpenReadWrite both return storage tied to the given Lifetime.
    /// </summary>
    IMemoryMappedStorage TakeStorage(Lifetime lifetime);
    IMemoryMappedStorage OpenReadWrite(Lifetime lifetime);
  }
}
