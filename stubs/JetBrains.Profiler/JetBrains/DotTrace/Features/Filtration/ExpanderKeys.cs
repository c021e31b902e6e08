// Stands in for the profiler libraries' keys of the filters every snapshot has.
namespace JetBrains.DotTrace.Features.Filtration;

public static class ExpanderKeys
{
  public static readonly ExpanderKey CallTree = new("Call Tree");
}
