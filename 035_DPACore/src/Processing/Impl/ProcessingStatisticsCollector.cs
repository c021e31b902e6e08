/*
 * Accumulates wall-clock time spent in six processing phases and reports the totals once, when the
 * lifetime terminates. Each phase method returns a disposable that starts that phase's shared
 * stopwatch and stops it on Dispose. The stopwatches are never reset, so time adds up across every
 * use.
 */
using System;
using System.Diagnostics;
using DPA.Core.Session;
using JetBrains.Annotations;
using JetBrains.Lifetimes;

namespace DPA.Core.Processing.Impl
{
  [UsedImplicitly]
  public class ProcessingStatisticsCollector : IProcessingStatisticsCollector
  {
    private readonly ISolutionStatistics myPerformanceStatistics;
    private readonly Stopwatch myProcessingThreadStopwatch = new();
    private readonly Stopwatch myOutdatingStopwatch = new();
    private readonly Stopwatch myIlHashStopwatch = new();
    private readonly Stopwatch myAsyncResolverStopwatch = new();
    private readonly Stopwatch myLoadingStopwatch = new();
    private readonly Stopwatch myCleaningStopwatch = new();

    public ProcessingStatisticsCollector(ISolutionStatistics performanceStatistics, Lifetime lifetime)
    {
      myPerformanceStatistics = performanceStatistics;
      // Totals are sent only at termination. Nothing is reported while processing is still
      // running.
      lifetime.OnTermination(FlushStatistics);
    }

    public IDisposable ProcessingThread() => new StopwatchCookie(myProcessingThreadStopwatch);
    public IDisposable Outdating() => new StopwatchCookie(myOutdatingStopwatch);
    public IDisposable IlHashCalculation() => new StopwatchCookie(myIlHashStopwatch);
    public IDisposable AsyncResolver() => new StopwatchCookie(myAsyncResolverStopwatch);
    public IDisposable Loading() => new StopwatchCookie(myLoadingStopwatch);
    public IDisposable Cleaning() => new StopwatchCookie(myCleaningStopwatch);

    private void FlushStatistics()
    {
      myPerformanceStatistics.LogProcessingPerformance(
        myProcessingThreadStopwatch.Elapsed,
        myOutdatingStopwatch.Elapsed,
        myIlHashStopwatch.Elapsed,
        myAsyncResolverStopwatch.Elapsed,
        myLoadingStopwatch.Elapsed,
        myCleaningStopwatch.Elapsed);
    }

    /// <summary>
    /// Start on a running Stopwatch has no effect, so overlapping cookies for the same phase share
    /// one interval, and the first Dispose stops it.
    /// </summary>
    private readonly struct StopwatchCookie : IDisposable
    {
      private readonly Stopwatch myStopwatch;

      public StopwatchCookie(Stopwatch stopwatch)
      {
        myStopwatch = stopwatch;
        stopwatch.Start();
      }

      /// <summary>
      /// Stops without resetting, so the next cookie continues the same running total.
      /// </summary>
      public void Dispose() => myStopwatch.Stop();
    }
  }
}
