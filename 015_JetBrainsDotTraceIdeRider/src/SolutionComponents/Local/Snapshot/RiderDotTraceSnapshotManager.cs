/*
 * Opens, tracks and closes profiler snapshots as tabs for the Rider host model. Requests come from
 * the host's OpenSnapshot task, OpenedSnapshotPath property and CloseSnapshotByPathRequest signal,
 * and from the viewer API through OpenSnapshot. Activate either reselects a path that is already
 * open or defers to the base activation. Each snapshot gets a sub-lifetime of the solution
 * lifetime. Its host entry and its OpenedContainer are added under that lifetime once the
 * container is built. GetIndex searches myHost.OpenedSnapshots but its result indexes
 * myOpenedContainers, so the two lists are added to together and share one lifetime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.Components;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Common.SnapshotManagement;
using JetBrains.Common.SnapshotManagement.Statistics;
using JetBrains.Common.Util;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Shell.ViewerHelpers;
using JetBrains.Core;
using JetBrains.DataFlow;
using JetBrains.DotTrace.DalInterface.Timeline;
using JetBrains.DotTrace.DataStructures.Other;
using JetBrains.DotTrace.DataStructures.Resources;
using JetBrains.DotTrace.Features.Remoting.Helpers;
using JetBrains.DotTrace.Features.Remoting.Interfaces;
using JetBrains.DotTrace.Ide.Rider.Services.Snapshots;
using JetBrains.DotTrace.Ide.Rider.SnapshotsList;
using JetBrains.DotTrace.Ide.Rider.Startup;
using JetBrains.DotTrace.Ide.Core.Common.Helpers.Actions;
using JetBrains.DotTrace.Ide.Core.Common.ShellComponents;
using JetBrains.DotTrace.Api.Viewer;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.Notifications;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Logger = JetBrains.Util.Logging.Logger;

namespace JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local.Snapshot
{
  [SolutionComponent]
  public class RiderDotTraceSnapshotManager : IdeSnapshotActivator, IDotTraceViewerApi
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<RiderDotTraceSnapshotManager>();

    /// <summary>
    /// Holds one open snapshot: its lifetime definition, its container provider and its tab naming.
    /// SameNameTabIndex numbers tabs that share a base name.
    /// </summary>
    private class OpenedContainer
    {
      public readonly LifetimeDefinition LifetimeDef;
      public readonly IDataProvider<ContainerBuildResult> Container;
      public readonly string TabName;
      public readonly int SameNameTabIndex;

      public OpenedContainer(LifetimeDefinition snapshotLifetimeDef, IDataProvider<ContainerBuildResult> container, string tabName, int sameNameTabIndex)
      {
        LifetimeDef = snapshotLifetimeDef;
        Container = container;
        TabName = tabName;
        SameNameTabIndex = sameNameTabIndex;
      }
    }

    private readonly Lifetime myLifetime;
    private readonly ISolution mySolution;
    private readonly ISnapshotComponentContainerBuilder myComponentContainerBuilder;
    private readonly IComponentContainer myParentComponentContainer;
    private readonly NotificationsModel myNotificationsModel;
    private readonly IThreading myThreading;
    /// <summary>
    /// Kept in the same order as myHost.OpenedSnapshots so that one index addresses both lists.
    /// </summary>
    private readonly List<OpenedContainer> myOpenedContainers = new List<OpenedContainer>();
    private readonly DotTraceHost myHost;
    /// <summary>
    /// Receives one controller per successful container build and is exposed through Snapshots.
    /// </summary>
    private readonly ListEvents<ISnapshotControllerApi> myOpenedSnapshots;

    public RiderDotTraceSnapshotManager(Lifetime lifetime,
      ISolution solution, 
      IRemoteInstanceManager remoteInstancesManager,
      ILazy<ISnapshotStatistics> snapshotStatistics, 
      ISnapshotComponentContainerBuilder componentContainerBuilder,
      IComponentContainer parentComponentContainer, 
      RiderDotTraceHost host,
      NotificationsModel notificationsModel,
      IdeSnapshotComponentTracker snapshotComponentTracker,
      IThreading threading) :
      base(remoteInstancesManager, snapshotStatistics, componentContainerBuilder)
    {
      myLifetime = lifetime;
      mySolution = solution;
      myComponentContainerBuilder = componentContainerBuilder;
      myParentComponentContainer = parentComponentContainer;
      myNotificationsModel = notificationsModel;
      myThreading = threading;
      myOpenedSnapshots = new ListEvents<ISnapshotControllerApi>("OpenSnapshot");

      myHost = host.RdHost;
      
      // The task reports success as soon as Activate returns; it does not wait for the container
      // to finish building.
      myHost.OpenSnapshot.SetRdTask((openSnapshotLifetime, args) =>
      {
        Activate(SnapshotOpeningScenario.DotTraceViewerApi, FileSystemPath.Parse(args.Path), args.Name);
        return RdTask.Successful(Unit.Instance);
      });

      // Follows the tab selected on the host. A null path clears the tracker. A path that is not
      // in OpenedSnapshots is logged and ignored.
      myHost.OpenedSnapshotPath.Advise(lifetime, path =>
      {
        if (path == null)
        {
           snapshotComponentTracker.SetNull();
           return;
        }
        
        var index = GetIndex(FileSystemPath.Parse(path));
        if (index < 0)
        {
          ourLogger.Error($"OpenedSnapshotPath.Advise: No opened snapshot with path {path}");
          return;
        }
        
        var openedContainer = myOpenedContainers[index];
        snapshotComponentTracker.SetContainer(openedContainer.Container);
      });

      myHost.CloseSnapshotByPathRequest.Advise(lifetime, p =>
      {
        CloseSnapshot(FileSystemPath.Parse(p));
      });
      
      // Clears the tracker when the solution lifetime ends.
      lifetime.OnTermination(snapshotComponentTracker.SetNull);
    }
    
    /// <summary>
    /// For a path that is already open, only the selection changes; the OpenedSnapshotPath handler
    /// then points the tracker at the existing container, and no second container is built.
    /// </summary>
    protected override void Activate(SnapshotOpeningScenario scenario, FileSystemPath path, string artefactName)
    {
      if (GetIndex(path) > -1)
      {
        myHost.OpenedSnapshotPath.Value = path.FullPath;
      }
      else
      {
        base.Activate(scenario, path, artefactName);
      }
    }

    /// <summary>
    /// Scenarios not listed here fall back to the generic Rider reason.
    /// </summary>
    protected override SnapshotOpenReason GetOpenReason(SnapshotOpeningScenario scenario)
    {
      switch (scenario)
      {
        case SnapshotOpeningScenario.DotTraceViewerApi:
          return SnapshotOpenReason.RiderOpenFromController;
        case SnapshotOpeningScenario.RiderMenu:
          return SnapshotOpenReason.RiderOpenDialog;
        case SnapshotOpeningScenario.RiderList:
          return SnapshotOpenReason.RiderSnapshotList;
        default:
          return SnapshotOpenReason.Rider;
      }
    }

    protected override void BuildAndActivateSnapshotContainer(FileSystemPath path, string artefactName, SnapshotOpeningScenario scenario)
    {
      var tabName = artefactName ?? path.Name;
      // Example: with tabs named "a.dtp" at indexes 1 and 2 open, this gives 3, shown as "a.dtp
      // #3". Gaps are not reused: if only index 2 remains, the next index is still 3.
      var sameNameTabIndex = myOpenedContainers.Where(oc => oc.TabName == tabName).MaxSafe(oc => oc.SameNameTabIndex) + 1;

      // Terminating this definition closes the snapshot and undoes every registration made with
      // snapshotLifetime.
      var snapshotLifetimeDef = myLifetime.CreateSubLifetimeDefinition($"Snapshot {path}");
      var snapshotLifetime = snapshotLifetimeDef.Lifetime;
      var container = myComponentContainerBuilder.BuildSnapshotComponentContainer(snapshotLifetime, path, artefactName, scenario, myParentComponentContainer);
      // Used only for the remote property registration once the snapshot opens.
      var containerProvider = container.Transform(c => c.GetContainerSafe());
      
      var openedContainer = new OpenedContainer(snapshotLifetimeDef, container, tabName, sameNameTabIndex);
      
      var openedSnapshot = new OpenedSnapshot(path.FullPath);
      openedSnapshot.TabName.Value = sameNameTabIndex == 1 ? tabName : $"{tabName} #{sameNameTabIndex}";

      // Binds the built container's snapshot builder data to the host view. The value is null
      // while there is no container.
      container
        .TransformWithLifetimeSafe(
          (lt, c) => c.GetContainerSafe()?.TryGetComponent<IBeSnapshotBuilder>()?.Data,
          null
        )
        .BindToRd(snapshotLifetime, openedSnapshot.View);

      // Ensures the host registration below happens once, even if the provider reports several
      // containers. A controller is still added for each build, living as long as that build's
      // lifetime.
      var snapshotOpened = false;
      container.Subscribe(snapshotLifetime, new LifetimedValueUpdatedHandler<ContainerBuildResult>((containerLifetime, c) =>
      {
        if (c.HasContainer)
        {
          // A component in the container may rewrite the title; the callback writes the new title
          // back to the host.
          c.GetContainerSafe()?.TryGetComponent<ISnapshotTabName>()?.AlterTitle(openedSnapshot.TabName.Value, s => openedSnapshot.TabName.Value = s);
          
          var controller = new SnapshotController(
            () =>  CloseSnapshotAndUpdateOpenedSnapshot(snapshotLifetimeDef, path), 
            () => SelectTab(snapshotLifetime, path), 
            c.GetContainerSafe()?.TryGetComponent<IFiltersControllerApi>(), path);
          myOpenedSnapshots.Add(containerLifetime, controller);
          
          if (snapshotOpened)
            return;

          snapshotOpened = true;
          myHost.OpenedSnapshots.Add(snapshotLifetime, openedSnapshot); // has to be before OpenedSnapshotPath is set
          // This must also come before OpenedSnapshotPath is set, because that handler reads
          // myOpenedContainers at the index found in OpenedSnapshots.
          myOpenedContainers.Add(snapshotLifetime, openedContainer);
          myHost.OpenedSnapshotPath.Value = path.FullPath;
          PropertyRegistratorHelper.RegisterSnapshotRemoteProperties(containerProvider, snapshotLifetime);
        }
        else
        {
          // Any update without a container terminates the snapshot, including one that arrives
          // after a successful build. An error is reported to the user first.
          if (c.HasError())
          {
            Notifications.ShowIncompatibleDotTraceVersionError(mySolution, myNotificationsModel,
              c.GetErrorText(path, UIResources.SnapshotOpening_DownloadLatestRider));
          }

          snapshotLifetimeDef.Terminate();
        }
      }));
    }

    /// <summary>
    /// Does nothing once the snapshot has closed. Otherwise it selects this path through
    /// ExecuteOrQueue.
    /// </summary>
    private void SelectTab(Lifetime lifetime, FileSystemPath path)
    {
      if (!lifetime.IsAlive)
        return;
      
      myThreading.ExecuteOrQueue(lifetime, "CloseSnapshot", () => myHost.OpenedSnapshotPath.Value = path.FullPath);
    }

    /// <summary>
    /// The selection moves to a neighbouring tab first, while the closing snapshot is still listed,
    /// and only then is the lifetime terminated.
    /// </summary>
    private void CloseSnapshotAndUpdateOpenedSnapshot(LifetimeDefinition lifetimeDefinition, FileSystemPath path)
    {
      if (!lifetimeDefinition.Lifetime.IsAlive)
        return;
      
      myThreading.ExecuteOrQueue(lifetimeDefinition.Lifetime, "CloseSnapshot", () =>
      {
        myHost.OpenedSnapshotPath.Value = GetNearestSnapshotPath(path);
        lifetimeDefinition.Terminate();
      });
    }

    /// <summary>
    /// Example with open [A, B, C]: closing B gives A; closing A gives B; closing C gives B.
    /// Closing the only open tab gives null, which clears the tracker. A path that is not listed
    /// gives the last path.
    /// </summary>
    private string GetNearestSnapshotPath(FileSystemPath path)
    {
      string prev = null;
      var foundCurrent = false;
      foreach (var openedSnapshot in myHost.OpenedSnapshots)
      {
        if (openedSnapshot.Path == path.FullPath)
        {
          if (prev.IsNullOrEmpty())
          {
            foundCurrent = true;
            continue;
          }

          return prev;
        }

        if (foundCurrent)
        {
          return openedSnapshot.Path;
        }

        prev = openedSnapshot.Path;
      }

      return prev;
    }
    
    /// <summary>
    /// Like CloseSnapshot, but a missing path returns false instead of logging an error.
    /// </summary>
    public bool TryCloseSnapshot(FileSystemPath path)
    {
      var index = GetIndex(path);
      if (index == -1)
        return false;

      CloseSnapshot(index);
      return true;
    }

    public void CloseSnapshot(FileSystemPath path)
    {
      var index = GetIndex(path);
      if (index == -1)
      {
        ourLogger.Error($"CloseSnapshot: No opened snapshot with path {path}");
        return;
      }
      
      CloseSnapshot(index);
    }
    
    /// <summary>
    /// Terminating the lifetime removes the entries that were added under it, including this
    /// container's entry.
    /// </summary>
    private void CloseSnapshot(int index)
    {
      var container = myOpenedContainers[index];
      container.LifetimeDef.Terminate();
    }
    
    /// <summary>
    /// Compares full path strings exactly and returns -1 when none matches.
    /// </summary>
    private int GetIndex(FileSystemPath path)
    {
      return myHost.OpenedSnapshots.IndexWhere(os => os.Path == path.FullPath);
    }

    /// <summary>
    /// Goes through ExecuteOrQueue under the solution lifetime rather than calling Activate
    /// directly. It reports the same open reason as a host OpenSnapshot request.
    /// </summary>
    public void OpenSnapshot(FileSystemPath path, string name)
    {
      myThreading.ExecuteOrQueue(myLifetime, "OpenSnapshot", 
        () => Activate(SnapshotOpeningScenario.DotTraceViewerApi, path, name));
    }

    public IListEvents<ISnapshotControllerApi> Snapshots => myOpenedSnapshots;
  }
}
