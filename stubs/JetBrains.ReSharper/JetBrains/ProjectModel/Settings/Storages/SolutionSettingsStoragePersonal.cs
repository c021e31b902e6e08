// Stands in for the IDE's personal (not shared) settings layer of the open solution.
using JetBrains.ProjectModel;

namespace JetBrains.ProjectModel.Settings.Storages;

[SolutionComponent]
public class SolutionSettingsStoragePersonal
{
  public object MountPoint { get; } = new();
}
