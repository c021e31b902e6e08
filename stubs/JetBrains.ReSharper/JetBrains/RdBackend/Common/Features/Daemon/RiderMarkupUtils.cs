// Stands in for the IDE backend's markup helpers.
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.RdBackend.Common.Features.Daemon;

public static class RiderMarkupUtils
{
  public static List<List<T>> SplitByLimit<T>(IReadOnlyCollection<T> items, int limit) =>
    items.Chunk(limit).Select(chunk => chunk.ToList()).ToList();
}
