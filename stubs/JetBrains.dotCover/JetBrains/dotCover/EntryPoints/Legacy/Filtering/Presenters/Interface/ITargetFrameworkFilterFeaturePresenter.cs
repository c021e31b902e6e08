// Stands in for the coverage engine's filter of a snapshot's tree by target framework.
using JetBrains.DataFlow;
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.dotCover.EntryPoints.Legacy.Filtering.Presenters.Interface;

public interface ITargetFrameworkFilterFeaturePresenter
{
  IProperty<string> Text { get; }

  IProperty<string> Description { get; }

  IProperty<bool> Visible { get; }

  ICollectionEvents<TargetFrameworkId> AllItems { get; }

  ICollectionEvents<TargetFrameworkId> SelectedItems { get; }
}
