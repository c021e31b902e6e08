using Microsoft.CodeAnalysis;

namespace Mono.Debugging.Evaluation.NewGen.Compilation.DFA;

public static class LocationEx
{
  /// <summary>Whether the location lies within the other one, in the same syntax tree.</summary>
  public static bool IsInside(this Location location, Location container) =>
    location.SourceTree == container.SourceTree && container.SourceSpan.Contains(location.SourceSpan);
}
