using System;

namespace DPA.Core.Storage.Impl.Cleaner
{
  /// <summary>
  /// The limits the storage cleaner keeps by default.
  /// </summary>
  public class StorageCleanerConstants : IStorageCleanerConstants
  {
    public int MaxOutdatedIssuesCount => 1000;

    public int MaxActualIssuesUnderThresholdCount => 1000;

    public int StackTraceCleanFactor => 2;

    public TimeSpan OutdatedIssuesStoreTimeout => TimeSpan.FromDays(30);
  }
}
