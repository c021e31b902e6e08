// Stands in for the profiler libraries' snapshot list of a running profiling session; the list lives in the frontend, so nothing follows here.
using JetBrains.Application.UI.ActionsRevised.Loader;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Profiler.Profile;
using JetBrains.ProfilingInstance;

namespace JetBrains.Common.SnapshotManagement.Actions;

public class LiveSnapshotListController : ICustomProfilingViewer
{
  public LiveSnapshotListController(IActionDefs actionDefs, IRecentSnapshotsStorage storage, IListEvents<ILiveRecentSnapshot> snapshots, SnapshotFolderType folderType)
  {
  }

  public void BeforeProfilingStarted(Lifetime profilerLifetime, IHostProfileSubscription hostProfileSubscription)
  {
  }
}
