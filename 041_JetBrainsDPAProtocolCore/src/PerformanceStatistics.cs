/*
 * Mutable value type with public fields holding elapsed times: a total, plus outdating, IL
 * hashing, async resolving, loading and cleaning.
 */
using System;

namespace JetBrains.DPA.Protocol.Core
{
  public struct PerformanceStatistics
  {
    public TimeSpan Total;
    public TimeSpan Outdating;
    public TimeSpan ILHash;
    public TimeSpan AsyncResolver;
    public TimeSpan Loading;
    public TimeSpan Cleaning;
  }
}
