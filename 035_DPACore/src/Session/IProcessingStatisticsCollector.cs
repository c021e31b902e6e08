/*
 * Each method returns an IDisposable that scopes one processing phase. The phases match the
 * TimeSpans passed to ISolutionStatistics.LogProcessingPerformance.
 */
using System;

namespace DPA.Core.Session
{
  public interface IProcessingStatisticsCollector
  {
    IDisposable ProcessingThread();
    IDisposable Outdating();
    IDisposable IlHashCalculation();
    IDisposable AsyncResolver();
    IDisposable Loading();
    IDisposable Cleaning();
  }
}
