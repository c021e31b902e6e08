namespace JetBrains.Rider.Model
{
  /// <summary>
  /// A click on a filter button: the frontend component to anchor a popup at, or none for a click that clears the filter.
  /// </summary>
  public sealed record FilterButtonClick(string ComponentAnchorId);
}
