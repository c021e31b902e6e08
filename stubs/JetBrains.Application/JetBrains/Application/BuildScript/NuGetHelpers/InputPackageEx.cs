// Stands in for the host build script's lookup of input packages: the packages with the given ids and, transitively, those they depend on.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Diagnostics;
using JetBrains.Util;

namespace JetBrains.Application.BuildScript.NuGetHelpers;

public static class InputPackageEx
{
  /// <summary>The packages here carry no runtime-specific dependencies, so every runtime id gets the same set.</summary>
  public static IReadOnlyList<InputPackage> FindPackagesAndTheirReferencesForJetRuntimeIds(this IEnumerable<InputPackage> packages,
    IEnumerable<string> ids, IEnumerable<JetRuntimeId> runtimeIds, OnError onError)
  {
    var byId = packages.GroupBy(p => p.GetPackageIdentity().Id).ToDictionary(g => g.Key, g => g.First());
    var found = new List<InputPackage>();
    var seen = new HashSet<string>();
    var queue = new Queue<string>(ids);
    while (queue.Count > 0)
    {
      var id = queue.Dequeue();
      if (!seen.Add(id)) continue;
      if (!byId.TryGetValue(id, out var package))
      {
        onError.Report($"No input package {id}.");
        continue;
      }
      found.Add(package);
      foreach (var dependency in package.Package.DependencyIds) queue.Enqueue(dependency);
    }
    return found;
  }
}
