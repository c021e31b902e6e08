// Stands in for the profiler libraries' viewers of a profiling run: the session folder in the snapshot storage, the processor that
// writes the snapshots the cores send into it, and the handler that hands them to the session.
using System;
using System.IO;
using JetBrains.Application;
using JetBrains.Common.SnapshotManagement;
using JetBrains.DataFlow;
using JetBrains.DotTrace.Features.ShellComponents.BothSides.Settings;
using JetBrains.Lifetimes;
using JetBrains.Profiler.Profile;
using JetBrains.ProfilingInstance;
using JetBrains.Util;

namespace JetBrains.DotTrace.Sessions.ShellComponents;

[ShellComponent]
public class DotTraceSessionProfilingViewers
{
  private readonly IDotTraceSnapshotsSettingsProvider mySettings;
  private readonly IRecentSnapshotsStorage myStorage;

  public DotTraceSessionProfilingViewers(IDotTraceSnapshotsSettingsProvider settings, IRecentSnapshotsStorage storage)
  {
    mySettings = settings;
    myStorage = storage;
  }

  public FileSystemPath CreateSessionFolder()
  {
    var folder = mySettings.SnapshotsStoragePath.Value / $"Session-{DateTime.Now:yyyyMMdd-HHmmss-fff}";
    Directory.CreateDirectory(folder.FullPath);
    return folder;
  }

  public IProfilerResultsHandler SessionController(Lifetime lifetime, ProfileInstanceOptions options, ICurrentSessionController sessionController,
    Action<IRecentSnapshot> onSnapshot) =>
    new ResultsHandler(lifetime, myStorage, sessionController, onSnapshot);

  public ICustomProfilingViewer SessionProcessor(FileSystemPath sessionFolder, IProfilerResultsHandler handler, Lifetime lifetime) =>
    new Processor(sessionFolder, handler);

  // Snapshots written into the folder go to the handler.
  private sealed class Processor : ICustomProfilingViewer
  {
    private readonly FileSystemPath myFolder;
    private readonly IProfilerResultsHandler myHandler;

    public Processor(FileSystemPath folder, IProfilerResultsHandler handler)
    {
      myFolder = folder;
      myHandler = handler;
    }

    public void BeforeProfilingStarted(Lifetime profilerLifetime, IHostProfileSubscription hostProfileSubscription) =>
      hostProfileSubscription.Connections.ForEachItemFreeThreaded(profilerLifetime, (coreLifetime, core) =>
      {
        var count = 0;
        core.Operation.Advise(coreLifetime, args =>
        {
          if (args.Action != StartProgressFinish.Finish) return;
          var info = core.ProfileeProcessInfo;
          var path = myFolder / $"{Path.GetFileNameWithoutExtension(info.Executable)}-{info.ProcessId}-{++count}{RecentSnapshotsStorage.SnapshotExtension}";
          // The snapshot file holds 1024 zero bytes, not data measured in the process as the
          // profiler's snapshots do.
          RecentSnapshot.Write(path, new SnapshotInfo { ProcessName = Path.GetFileName(info.Executable) }, new byte[1024]);
          myHandler.SnapshotSaved(path, info);
        });
      });
  }

  private sealed class ResultsHandler : IProfilerResultsHandler
  {
    private readonly Lifetime myLifetime;
    private readonly IRecentSnapshotsStorage myStorage;
    private readonly ICurrentSessionController mySession;
    private readonly Action<IRecentSnapshot> myOnSnapshot;

    public ResultsHandler(Lifetime lifetime, IRecentSnapshotsStorage storage, ICurrentSessionController session, Action<IRecentSnapshot> onSnapshot)
    {
      myLifetime = lifetime;
      myStorage = storage;
      mySession = session;
      myOnSnapshot = onSnapshot;
    }

    public void BeforeProfilingStarted(Lifetime profilerLifetime, IHostProfileSubscription hostProfileSubscription)
    {
    }

    public void SnapshotSaved(FileSystemPath snapshotPath, ProfileeProcessInfo process)
    {
      if (!myLifetime.IsAlive || !myStorage.TryLoadLiveSnapshot(myLifetime, snapshotPath, out var snapshot)) return;
      mySession.SnapshotDone.Fire(Pair.Of<IRecentSnapshot, ProfileeProcessInfo>(snapshot, process));
      myOnSnapshot(snapshot);
    }
  }
}
