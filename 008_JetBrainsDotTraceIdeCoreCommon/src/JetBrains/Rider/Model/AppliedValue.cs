namespace JetBrains.Rider.Model
{
  /// <summary>
  /// What a filter button shows as its value: the text, whether the filter is applied, and whether the button can be used.
  /// </summary>
  public sealed record AppliedValue(string Text, bool IsApplied, bool IsEnabled);
}
