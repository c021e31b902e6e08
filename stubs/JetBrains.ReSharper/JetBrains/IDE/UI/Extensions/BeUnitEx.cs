// Stands in for the IDE's helpers that make UI lengths.
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.IDE.UI.Extensions;

public static class BeUnitEx
{
  public static BeUnit Pixel(this int value) => new(value);

  public static BeUnit Pixel(this double value) => new(value);
}
