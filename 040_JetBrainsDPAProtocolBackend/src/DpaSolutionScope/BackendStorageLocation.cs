/*
 * Returns the path passed to the constructor, unchanged, as the IStorageLocation directory.
 */
using DPA.Core.Storage;
using JetBrains.Util;

namespace JetBrains.DPA.Protocol.Backend.DpaSolutionScope
{
    public class BackendStorageLocation : IStorageLocation
    {
        public BackendStorageLocation(FileSystemPath databasePath)
        {
            Directory = databasePath;
        }

        public FileSystemPath Directory { get; }
    }
}
