/*
 * Opens a snapshot in the IDE, given either a recent-snapshot entry or a file path. Both public
 * Activate overloads lead to the protected Activate, which runs four steps in order. First it
 * tries to bring forward a remote instance that already has the path open. Next it checks the file
 * signature with the container builder and shows an error if the format is unsupported. Then it
 * records the open reason in statistics. Finally it asks the subclass to build and activate the
 * snapshot container. Subclasses supply the scenario-to-reason mapping and the container
 * construction.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Application.Components;
using JetBrains.DotTrace.DataStructures.Other;
using JetBrains.DotTrace.DalInterface.Timeline;
using JetBrains.DotTrace.Ide.Core.Common.Interfaces;
using JetBrains.DotTrace.Features.Remoting.Interfaces;
using JetBrains.Util;
using JetBrains.Common.SnapshotManagement;
using JetBrains.Common.SnapshotManagement.Statistics;
using JetBrains.Common.Util.Shell.ViewerHelpers;

namespace JetBrains.DotTrace.Ide.Core.Common.Helpers.Actions
{
  public abstract class IdeSnapshotActivator : ISnapshotActivator
  {
    private readonly ISnapshotComponentContainerBuilder myComponentContainerBuilder;
    private readonly IRemoteInstanceManager myRemoteInstancesManager;
    /// <summary>
    /// The statistics service is lazy, so it is created only on first use, which happens when a
    /// new, supported snapshot is opened.
    /// </summary>
    private readonly ILazy<ISnapshotStatistics> mySnapshotStatistics;

    protected IdeSnapshotActivator(
      [NotNull] IRemoteInstanceManager remoteInstancesManager, 
      [NotNull] ILazy<ISnapshotStatistics> snapshotStatistics,
      [NotNull] ISnapshotComponentContainerBuilder componentContainerBuilder)
    {
      myRemoteInstancesManager = remoteInstancesManager ?? throw  new ArgumentNullException("remoteInstancesManager");
      mySnapshotStatistics = snapshotStatistics ?? throw new ArgumentNullException("snapshotStatistics");
      myComponentContainerBuilder = componentContainerBuilder ?? throw new ArgumentNullException("componentContainerBuilder");
    }

    public void Activate(IRecentSnapshot artefact, SnapshotOpeningScenario scenario)
    {
      // Snapshots from the recent list pass their display name, while the path overload below
      // passes null, so BuildAndActivateSnapshotContainer must accept a null name.
      Activate(scenario, artefact.IndexFilePath.Value, artefact.Name.Value);
    }

    public void Activate(FileSystemPath path, SnapshotOpeningScenario scenario)
    {
      Activate(scenario, path, null);
    }

    protected abstract SnapshotOpenReason GetOpenReason([NotNull] SnapshotOpeningScenario scenario);

    protected abstract void BuildAndActivateSnapshotContainer([NotNull] FileSystemPath path,
      string artefactName, SnapshotOpeningScenario scenario);

    protected virtual void Activate(SnapshotOpeningScenario scenario, FileSystemPath path, string artefactName)
    {
      // Returning here means a snapshot that is already open is neither re-checked nor counted
      // again in statistics.
      if (myRemoteInstancesManager.TryActivateExisting(path))
      {
        return;
      }

      if (!SnapshotIsSupported(path))
      {
        ShowErrorSnapshotIsNotSupported(path);
        return;
      }

      // Statistics are recorded only after the signature check, so unsupported files are never
      // counted.
      ReportStatistics(path, scenario);

      BuildAndActivateSnapshotContainer(path, artefactName, scenario);
    }

    private void ReportStatistics([NotNull] FileSystemPath path, [NotNull] SnapshotOpeningScenario scenario)
    {
      mySnapshotStatistics.Value.RegisterOpenSnapshotReason(path, GetOpenReason(scenario));
    }

    private bool SnapshotIsSupported(FileSystemPath path)
    {
      return myComponentContainerBuilder.IsSnapshotSignatureSupported(path);
    }

    /// <summary>
    /// Virtual, so subclasses can replace the message box, for example in hosts without one.
    /// </summary>
    protected virtual void ShowErrorSnapshotIsNotSupported([NotNull] FileSystemPath path)
    {
      MessageBox.ShowError(string.Format(JetBrains.Common.Util.Resources.Strings.OpenSnapshotUtil_UnsupportedFormat, path.Name));
    }
  }
}
