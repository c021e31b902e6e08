// Stands in for the coverage engine's choice of what the coverage browser counts.
using JetBrains.DataFlow;
using JetBrains.dotCover.Model.Interface.Presentation;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Presenter.Interface;

public interface IDataSliceTypeFeaturePresenter
{
  IProperty<bool> IsAvailable { get; }

  ICollectionEvents<DataSliceType> AllDataSliceTypes { get; }

  IProperty<DataSliceType> SelectedDataSliceType { get; }
}
