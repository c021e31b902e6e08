/*
 * Receives five storages through its constructor and, when asked, has each one log its own sizes
 * in turn. It keeps no state beyond those references, so each call logs the current counts.
 */
using JetBrains.Annotations;

namespace DPA.Core.Storage.Impl
{
  /// <summary>
  /// Logs the sizes of the build configuration's stores and of the solution's strings.
  /// </summary>
  [UsedImplicitly]
  public class StorageStatistics : IStorageStatistics
  {
    private readonly IStringStorage myStringStorage;
    private readonly IMetadataStorage myMetadataStorage;
    private readonly ISuspicionStorage mySuspicionStorage;
    private readonly IIssueStorage myIssueStorage;
    private readonly IOutdaterArchiveStorage myOutdaterArchiveStorage;

    public StorageStatistics(IStringStorage stringStorage, IMetadataStorage metadataStorage, ISuspicionStorage suspicionStorage,
      IIssueStorage issueStorage, IOutdaterArchiveStorage outdaterArchiveStorage)
    {
      myStringStorage = stringStorage;
      myMetadataStorage = metadataStorage;
      mySuspicionStorage = suspicionStorage;
      myIssueStorage = issueStorage;
      myOutdaterArchiveStorage = outdaterArchiveStorage;
    }

    /// <summary>
    /// Calls the storages in a fixed order: strings, metadata, suspicions, issues, then outdater
    /// archive. The log lines therefore always appear in that order.
    /// </summary>
    public void LogStatistics()
    {
      myStringStorage.LogStatistics();
      myMetadataStorage.LogStatistics();
      mySuspicionStorage.LogStatistics();
      myIssueStorage.LogStatistics();
      myOutdaterArchiveStorage.LogStatistics();
    }
  }
}
