// Stands in for the coverage engine's choice of what the coverage browser counts: statements only here.
using JetBrains.DataFlow;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Presenter.Interface;
using JetBrains.dotCover.Model.Interface.Presentation;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Presenter;

/// <summary>
/// IsAvailable starts false, and the constructor fills the list with Statements alone.
/// </summary>
[JetBrains.dotCover.EntryPoints.Legacy.SnapshotCore.WorkspacePresentation.SnapshotPresentationComponent]
public class DataSliceTypeFeaturePresenter : IDataSliceTypeFeaturePresenter
{
  public DataSliceTypeFeaturePresenter() => AllDataSliceTypes.Add(DataSliceType.Statements);

  public IProperty<bool> IsAvailable { get; } = new Property<bool>("IsAvailable", false);

  public ICollectionEvents<DataSliceType> AllDataSliceTypes { get; } = new ListEvents<DataSliceType>("AllDataSliceTypes");

  public IProperty<DataSliceType> SelectedDataSliceType { get; } = new Property<DataSliceType>("SelectedDataSliceType", DataSliceType.Statements);
}
