/*
 * Maps file paths recorded in PDBs to files on disk, using the IDE's stack trace path resolver for
 * relative paths. Results are memoized per input string, on the main thread only, because the
 * cache is a plain Dictionary.
 */
using System.Collections.Generic;
using DPA.Core.Util;
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.IDE.StackTrace;
using JetBrains.ReSharper.Feature.Services.StackTraces;
using JetBrains.Util;

namespace DPA.Core.Presentation.Impl
{
  [ThreadUnsafe] // store in a main thread
  [UsedImplicitly]
  public class PdbFileNameToSolutionFile
  {
    private readonly IShellLocks myShellLocks;
    private readonly StackTracePathResolverCache myPathResolverCache;
    private readonly Dictionary<string, FileSystemPath> myFilePathResolveCache = new Dictionary<string, FileSystemPath>();

    public PdbFileNameToSolutionFile(IShellLocks shellLocks, StackTracePathResolverCache pathResolverCache)
    {
      myShellLocks = shellLocks;
      myPathResolverCache = pathResolverCache;
    }

    public FileSystemPath Resolve(string pdbPath)
    {
      myShellLocks.AssertMainThread();
      
      // Results are cached even when empty, so a path that failed to resolve is not retried while
      // this instance lives; Add cannot meet a duplicate key because the lookup just missed.
      if (myFilePathResolveCache.TryGetValue(pdbPath, out var result))
        return result;

      result = ResolveImpl(pdbPath);
      myFilePathResolveCache.Add(pdbPath, result);
      return result;
    }

    private FileSystemPath ResolveImpl(string path)
    {
      // Unparseable and absolute paths are returned as they are; only a relative path is matched
      // against a project file by its name, falling back to FileSystemPath.Empty.
      var resolvedPath = FileSystemPath.TryParse(path);
      if (resolvedPath.IsEmpty)
        return resolvedPath;
      if (resolvedPath.IsAbsolute)
        return resolvedPath;
      
      var resolvedProjectFile = StackTrace.StackTracePathResolver.TryResolveProjectFile(myPathResolverCache, path, resolvedPath.Name);
      return resolvedProjectFile != null ? resolvedProjectFile.Location.ToNativeFileSystemPath() : FileSystemPath.Empty;
    }
  }
}
