// Stands in for the profiler libraries' presentation of a filter's value.
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Units;

namespace JetBrains.DotTrace.Features.Filtration;

public sealed record EnumFilterItemPresentationModel(IDataProvider<FilterPresentationModel> Name, IDataProvider<string> FormattedPayload,
  IDataProvider<Percents?> Percent);
