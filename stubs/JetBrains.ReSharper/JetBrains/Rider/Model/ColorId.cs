// Stands in for the IDE model's colours of the UI.
namespace JetBrains.Rider.Model;

public enum ColorId
{
  GrayText,
  AmbientFontColor,
}
