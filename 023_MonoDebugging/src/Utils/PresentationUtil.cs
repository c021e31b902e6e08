namespace Mono.Debugging.Utils
{
  /// <summary>
  /// Shortens presentation text to the length the IDE shows.
  /// </summary>
  public static class PresentationUtil
  {
    /// <summary>The text cut to maxLength (with "..." when addEllipsis), and whether it was cut.</summary>
    public static (string value, bool truncated) TruncateIfNeeded(string value, int maxLength, bool addEllipsis)
    {
      if (value == null || value.Length <= maxLength)
        return (value, false);

      var cut = value.Substring(0, System.Math.Max(0, maxLength));
      return (addEllipsis ? cut + "..." : cut, true);
    }
  }
}
