/*
 * Keeps a solution-specific list of recent profiling snapshots. It keeps those whose process or
 * loaded modules match an output file name of the startup projects, plus IIS and IIS Express
 * sessions when the solution has web projects. InitializeSnapshotsIfNeeded creates and wires the
 * list lazily and must run before Snapshots is read. After that, each change the startup-project
 * path notifier reports makes the shared recent-snapshots collection flow into the list through
 * the filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.Parts;
using JetBrains.Common.SnapshotManagement;
using JetBrains.Common.Util.Filesystem;
using JetBrains.Core.Run.Configuration.Binding;
using JetBrains.DataFlow;
using JetBrains.Diagnostics;
using JetBrains.DotTrace.Ide.Core.Common.Interfaces;
using JetBrains.DotTrace.DataStructures.Lifetimes;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.StartupProjects;
using JetBrains.ProjectModel.Tasks;
using JetBrains.Profiler.Windows.Argument;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.DotTrace.Ide.Core.Common.SolutionComponents;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class SolutionSessionsProvider : ISolutionSessionsProvider
{
  private static readonly ILogger ourLog = Logger.GetLogger<SolutionSessionsProvider>();
  private readonly Lifetime myLifetime;
  private readonly StartupProjectPathNotifier myStartupProjectPathNotifier;
  private readonly IRecentSnapshotsCollection mySnapshotsCollection;
  /// <summary>
  /// Null until InitializeSnapshotsIfNeeded runs; the Snapshots getter throws while it is null.
  /// </summary>
  private IListEvents<ILiveRecentSnapshot>? mySnapshots;

  protected static readonly SolutionLoadTaskIdentifier DotTraceLoadSnapshots = new("DotTraceLoadSnapshots");

  public SolutionSessionsProvider(Lifetime lifetime, StartupProjectPathNotifier startupProjectPathNotifier,
    IRecentSnapshotsCollection snapshotsCollection)
  {
    myLifetime = lifetime;
    myStartupProjectPathNotifier = startupProjectPathNotifier;
    mySnapshotsCollection = snapshotsCollection;
  }

  public IListEvents<ILiveRecentSnapshot> Snapshots
  {
    get
    {
      if (mySnapshots is null)
        throw new NullReferenceException("Snapshots is not initialized. Initialize it manually by calling InitializeSnapshotsIfNeeded method.");

      return mySnapshots;
    }
  }

  public void InitializeSnapshotsIfNeeded()
  {
    // Repeat calls return here, so the list and the notifier subscription are set up only on the
    // first call.
    if (mySnapshots is not null)
      return;

    mySnapshots = new ListEvents<ILiveRecentSnapshot>("SolutionSessionsProvider.Session");

    ourLog.WhenVerbose()?.Log("Executing recent snapshots load task");

    myStartupProjectPathNotifier.SubscribeOnChanges(myLifetime, DotTraceLoadSnapshots, (lt, outputFilePaths, hasWebProjects) =>
    {
      // The recent-snapshots collection flows into the list for as long as the lifetime the
      // notifier passes in lasts, keeping only the snapshots the filter accepts; output paths are
      // compared by their Name.
      mySnapshotsCollection.Snapshots.FlowInto(lt, Snapshots, c => c,
        snapshot => FilterSnapshot(snapshot, outputFilePaths.ToJetHashSet(x => x.Name), hasWebProjects));
    }, "DotTraceLoadSnapshots");
  }


  private static bool FilterSnapshot(IRecentSnapshot snapshot, IReadOnlySet<string> projectOutputFileNames,
    bool isWebSolution)
  {
    // The checks short-circuit in order. For output names {"A","B"}, a snapshot whose process name
    // is "A" passes without its configuration or modules being looked at.
    return MatchProcessName(snapshot, projectOutputFileNames) ||
           WebHack(snapshot, isWebSolution) ||
           MatchAssemblies(snapshot, projectOutputFileNames);
  }

  private static bool MatchProcessName(IRecentSnapshot snapshot, IReadOnlySet<string> projectOutputFileNames)
  {
    return projectOutputFileNames.Contains(snapshot.ProcessName);
  }

  private static bool MatchAssemblies(IRecentSnapshot snapshot, IReadOnlySet<string> projectOutputFileNames)
  {
    return snapshot.ContainsModuleFrom(projectOutputFileNames);
  }

  private static bool WebHack(IRecentSnapshot snapshot, bool isWebSolution)
  {
    return isWebSolution && (snapshot.Configuration?.Argument is IISExpressArgument ||
                             snapshot.Configuration?.Argument is IISArgument);
  }
}
