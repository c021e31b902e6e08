// Stands in for the IDE's UI model of a text part's font style.
namespace JetBrains.Rider.Model.UIAutomation;

public enum FontStyle
{
  Regular,
  Bold,
  Italic,
  Underlined,
}
