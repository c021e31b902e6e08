using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace JetBrains.HotReloadAgent.Resources
{
  /// <summary>
  /// Remembers which live objects loaded which XAML resource, and the newer content the IDE sent for a resource.
  /// </summary>
  public static class XamlResourceProvider
  {
    private static readonly object ourLock = new();
    private static readonly Dictionary<ResourceId, string> ourContents = new();
    private static readonly ConditionalWeakTable<object, ResourceId> ourTracked = new();

    /// <summary>
    /// Tracks the loading instance; answers the newer content when there is one, else null so the embedded resource loads.
    /// </summary>
    public static ResourceLoadingResponseAdapter GetResourceAndTrackObject(ResourceLoadingQueryAdapter query)
    {
      var id = new ResourceId(query.AssemblyName?.Name, query.ResourcePath);
      if (query.Instance != null) ourTracked.AddOrUpdate(query.Instance, id);
      return TryGetResourceContent(id, out var content) ? new ResourceLoadingResponseAdapter { ResourceContent = content } : null;
    }

    public static bool TryGetResourceContent(ResourceId id, out string content)
    {
      lock (ourLock) return ourContents.TryGetValue(id, out content);
    }

    public static void SetResourceContent(ResourceId id, string content)
    {
      lock (ourLock) ourContents[id] = content;
    }

    public static IEnumerable<object> GetTrackedObjects() => ourTracked.Select(p => p.Key).ToList();

    public static IEnumerable<object> GetTrackedObjects(ResourceId id) => ourTracked.Where(p => p.Value == id).Select(p => p.Key).ToList();
  }
}
