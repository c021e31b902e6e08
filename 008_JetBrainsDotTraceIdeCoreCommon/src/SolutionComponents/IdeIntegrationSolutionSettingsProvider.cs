/*
 * Exposes the personal, per-solution setting that decides whether snapshots are filtered by the
 * current solution, as a data controller bound to the stored value.
 */
using JetBrains.Annotations;
using JetBrains.Application.Parts;
using JetBrains.Application.Settings;
using JetBrains.Application.Settings.Implementation;
using JetBrains.Application.UI.Components;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DotTrace.Ide.Core.Common.Interfaces;
using JetBrains.DotTrace.DataStructures.Settings;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.Settings.Storages;

namespace JetBrains.DotTrace.Ide.Core.Common.SolutionComponents;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class IdeIntegrationSolutionSettingsProvider : IIdeIntegrationSolutionSettingsProvider
{
  public IdeIntegrationSolutionSettingsProvider(Lifetime lifetime, IUIApplication environment,
    SolutionSettingsStoragePersonal solutionSettings)
  {
    // A transient view of the application settings limited to the personal solution mount point,
    // so the value is kept per solution and not globally.
    var settingsStore = environment.Settings.BindToMountPointsTransient(
      ImmutableContextBoundMountPoints.Create(solutionSettings.MountPoint));

    FilterSnapshotsBySolution =
      settingsStore.GetValueController(lifetime, (IdeIntegrationViewOptions s) => s.FilterSnapshotsBySolution);
  }


  public IDataController<bool> FilterSnapshotsBySolution { get; }
}
