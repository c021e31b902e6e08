// Stands in for the IDE's theme colours that options pages give their controls.
using JetBrains.Rider.Model;

namespace JetBrains.IDE.UI.Extensions.Properties;

public static class Colors
{
  public static ThemeColorId NotificationColor { get; } = new("Notification");
}
