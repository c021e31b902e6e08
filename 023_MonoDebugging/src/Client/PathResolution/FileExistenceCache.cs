/*
 * Remembers each path's first File.Exists answer for the session; later changes on disk go unseen.
 */
using System.Collections.Concurrent;
using System.IO;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Client.PathResolution
{
  [DebuggerSessionComponent]
  public class FileExistenceCache : IFileExistenceCache
  {
    private readonly ConcurrentDictionary<string, bool> myExists = new ConcurrentDictionary<string, bool>();

    /// <summary>
    /// A null path answers false without touching the cache, whose keys can't be null.
    /// </summary>
    public bool ExistsFile(string path) => path != null && myExists.GetOrAdd(path, File.Exists);
  }
}
