using JetBrains.DotTrace.Features.Filtration;

namespace JetBrains.DotTrace.Ide.Rider.Helpers
{
  public static class FilterPresentationModelEx
  {
    /// <summary>
    /// A filter value's name as the popup rows show it.
    /// </summary>
    public static FilterPresentationModel ToFilterPresentationModel(this string text, string tooltip) =>
      FilterPresentationModel.TextWithTooltip(text, tooltip);
  }
}
