/*
 * Supplies cleaning limits: two issue counts, a stack trace clean factor, and how long outdated
 * issues are stored, as a TimeSpan.
 */
using System;
using JetBrains.Rd.Base;
using DPA.Core.Storage.Impl;

namespace DPA.Core.Storage
{
  public interface IStorageCleanerConstants
  {
    int MaxOutdatedIssuesCount { get; }
    
    int MaxActualIssuesUnderThresholdCount { get; }
    
    int StackTraceCleanFactor { get; }
    
    TimeSpan OutdatedIssuesStoreTimeout { get; }
  }
}
