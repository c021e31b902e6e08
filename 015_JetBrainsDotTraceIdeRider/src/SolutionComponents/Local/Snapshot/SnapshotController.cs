/*
 * Implements the viewer API snapshot controller by forwarding CloseSnapshot and SelectTab to the
 * delegates its creator supplies, and by exposing the stored path and filters controller. Filters
 * may be null when the container offers no IFiltersControllerApi.
 */
using System;
using JetBrains.DotTrace.Api.Viewer;
using JetBrains.Util;
using ISnapshotControllerWrapper = JetBrains.DotTrace.Api.Viewer.ISnapshotControllerApi;

namespace JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local.Snapshot
{
  public class SnapshotController : ISnapshotControllerWrapper
  {
    private readonly Action myCloseSnapshot;
    private readonly Action mySelectTab;
    private readonly IFiltersControllerApi myFilters;
    private readonly FileSystemPath myPath;

    public SnapshotController(Action closeSnapshot, Action selectTab, IFiltersControllerApi filtersController, FileSystemPath path)
    {
      myCloseSnapshot = closeSnapshot;
      mySelectTab = selectTab;
      myFilters = filtersController;
      myPath = path;
    }

    public FileSystemPath SnapshotPath => myPath;
    public IFiltersControllerApi Filters => myFilters;

    public void CloseSnapshot()
    {
      myCloseSnapshot();
    }

    public void SelectTab()
    {
      mySelectTab();
    }
  }
}
