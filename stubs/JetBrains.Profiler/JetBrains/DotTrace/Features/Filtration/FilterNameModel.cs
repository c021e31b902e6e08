// Stands in for the profiler libraries' name of a filter or of one of its values, with the measure under it.
using JetBrains.Common.Util.DataPipes;

namespace JetBrains.DotTrace.Features.Filtration;

public sealed record FilterNameModel(string Name, string Tooltip, IDataProvider<string> FormattedPayload);
