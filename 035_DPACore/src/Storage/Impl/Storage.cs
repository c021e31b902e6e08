/*
 * Opens persistent sorted maps as files named after their ids under one directory, and caches each
 * one so a map id is opened at most once per storage instance. Before a map is opened, a sidecar
 * file naming its key and value types is checked. Each opened map is flushed when the shared
 * lifetime terminates. Child storages for build configurations work the same way in subdirectories
 * and share this lifetime. Each of the two caches is guarded by a lock on itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using JetBrains.Annotations;
using JetBrains.Application.PersistentMap;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;
using JetBrains.Util.PersistentMap;

namespace DPA.Core.Storage.Impl
{
  /// <summary>
  /// Keeps the persistent maps of the solution in files in the storage directory, one file a map;
  /// each build configuration gets its own subdirectory. Maps are written back when the lifetime
  /// ends.
  /// </summary>
  [UsedImplicitly]
  public class Storage : IStorage
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<Storage>();

    private readonly Lifetime myLifetime;
    private readonly string myDirectory;
    /// <summary>
    /// Holds each opened map as object under its map id; GetMap casts it back to the requested
    /// types.
    /// </summary>
    private readonly Dictionary<string, object> myMaps = new Dictionary<string, object>();
    /// <summary>
    /// Holds one child storage per build configuration identity, created on first request.
    /// </summary>
    private readonly Dictionary<BuildConfigurationId, Storage> myBuildConfigurationScopes =
      new Dictionary<BuildConfigurationId, Storage>();

    public Storage([NotNull] IStorageLocation location, Lifetime lifetime)
      : this(location.Directory.FullPath, lifetime)
    {
    }

    private Storage(string directory, Lifetime lifetime)
    {
      myDirectory = directory;
      myLifetime = lifetime;
      // Creates the directory and any missing parents; it does nothing if the directory already
      // exists.
      Directory.CreateDirectory(directory);
    }

    public IPersistentSortedMap<TKey, TValue> GetMap<TKey, TValue>(string mapId, IUnsafeMarshaller<TKey> keyMarshaller,
      IUnsafeMarshaller<TValue> valueMarshaller, bool verifyTypes = true)
    {
      lock (myMaps)
      {
        // A cached map is cast to the requested types, so asking for the same id with other type
        // arguments throws an invalid cast exception.
        if (myMaps.TryGetValue(mapId, out var existing))
          return (IPersistentSortedMap<TKey, TValue>) existing;

        var path = Path.Combine(myDirectory, mapId + ".map");
        if (verifyTypes)
          VerifyTypes(path, typeof(TKey), typeof(TValue));
        var map = new PersistentSortedMap<TKey, TValue>(path, keyMarshaller, valueMarshaller);
        myMaps.Add(mapId, map);
        // Registered only when a map is first opened, because cached maps return earlier, so each
        // map is flushed once at termination.
        myLifetime.OnTermination(map.Flush);
        return map;
      }
    }

    /// <summary>
    /// A map stored with other key or value types can't be read: its file is dropped and the map
    /// starts empty.
    /// </summary>
    private static void VerifyTypes(string path, Type keyType, Type valueType)
    {
      var typesPath = path + ".types";
      var types = keyType.FullName + "\n" + valueType.FullName;
      // A missing map file needs no check. An existing one is deleted when its sidecar is missing
      // or names other types, so the map then starts empty.
      if (File.Exists(path) && (!File.Exists(typesPath) || File.ReadAllText(typesPath) != types))
      {
        ourLogger.Warn($"Stored map {path} has other types than {keyType.Name}, {valueType.Name}: dropped");
        File.Delete(path);
      }
      // Written on every open so the sidecar names the types of the map about to be created.
      File.WriteAllText(typesPath, types);
    }

    public IStorageScope GetBuildConfigurationStorageScope(BuildConfigurationInfo info)
    {
      lock (myBuildConfigurationScopes)
      {
        if (!myBuildConfigurationScopes.TryGetValue(info.Identity, out var scope))
        {
          // Characters that are invalid in file names become '_' so the identity's text can serve
          // as a directory name; identities that differ only in those characters share one
          // directory.
          var name = new string(info.Identity.ToString().Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray());
          // The private constructor creates this subdirectory, and the child registers its maps on
          // the same lifetime as this storage.
          scope = new Storage(Path.Combine(myDirectory, "configuration-" + name), myLifetime);
          myBuildConfigurationScopes.Add(info.Identity, scope);
        }
        return scope;
      }
    }
  }
}
