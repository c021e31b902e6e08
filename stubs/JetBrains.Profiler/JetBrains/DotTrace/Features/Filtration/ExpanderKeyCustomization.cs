// Stands in for the profiler libraries' headers of the filters on the filters panel.
namespace JetBrains.DotTrace.Features.Filtration;

public static class ExpanderKeyCustomization
{
  public static string Header(ExpanderKey key) => key.Name;
}
