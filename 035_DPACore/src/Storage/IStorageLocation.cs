/*
 * Exposes the storage directory as a FileSystemPath.
 */
using JetBrains.Util;

namespace DPA.Core.Storage
{
  public interface IStorageLocation
  {
    FileSystemPath Directory { get; }
  }
}
