/*
 * Controls one opened snapshot found by its path; Filters may be null, so check it before use.
 */
using JetBrains.Annotations;
using JetBrains.Util;

namespace JetBrains.DotTrace.Api.Viewer
{
  public interface ISnapshotControllerApi
  {
    FileSystemPath SnapshotPath { get; }
    [CanBeNull]
    IFiltersControllerApi Filters { get; }
    void CloseSnapshot();
    void SelectTab();
  }
}
