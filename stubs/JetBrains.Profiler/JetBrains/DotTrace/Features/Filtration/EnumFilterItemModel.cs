// Stands in for the profiler libraries' value of a filter as its popup shows it: name, measure and share, whether chosen.
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Units;

namespace JetBrains.DotTrace.Features.Filtration;

public sealed class EnumFilterItemModel<TKey>
{
  private readonly FilterKeySelection<TKey> mySelection;
  private readonly TKey myKey;

  public EnumFilterItemModel(TKey key, FilterKeySelection<TKey> selection, string payload, Percents percent)
  {
    myKey = key;
    mySelection = selection;
    PresentationModel = new EnumFilterItemPresentationModel(
      DataProviders.CreateConst(FilterPresentationModel.TextWithTooltip(key.ToString(), null)), DataProviders.CreateConst(payload),
      DataProviders.CreateConst<Percents?>(percent));
  }

  public EnumFilterItemPresentationModel PresentationModel { get; }

  public bool IsSelected => mySelection.Contains(myKey);

  public void SelectOne() => mySelection.SelectOne(myKey);
}
