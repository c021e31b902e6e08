namespace Mono.Debugging.Backend.DFA.LoopsTracking;

public static class ReadOnlyLoopTrackerEx
{
  /// <summary>True outside any loop, or in the first iteration of the current one.</summary>
  public static bool NoLoopOrFirstIteration(this IReadOnlyLoopTracker tracker) =>
    tracker.CurrentLoop is not { } loop || loop.IterationCount <= 1;
}
