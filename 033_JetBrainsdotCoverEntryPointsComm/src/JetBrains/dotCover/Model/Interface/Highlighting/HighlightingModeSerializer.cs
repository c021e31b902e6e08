// The highlighting mode as stored in the settings: the member's name.
using System;

namespace JetBrains.dotCover.Model.Interface.Highlighting
{
  public static class HighlightingModeSerializer
  {
    public const HighlightingMode Default = HighlightingMode.MarkersAndFullLine;

    public static string Serialize(HighlightingMode mode) => mode.ToString();

    public static HighlightingMode ParseOrGetDefault(string value) =>
      Enum.TryParse(value, out HighlightingMode mode) && Enum.IsDefined(mode) ? mode : Default;
  }
}
