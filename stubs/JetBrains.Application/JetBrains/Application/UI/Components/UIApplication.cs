// Stands in for the host platform's application object: hands out the settings store.
using JetBrains.Application.Settings;

namespace JetBrains.Application.UI.Components;

[ShellComponent]
public class UIApplication : IUIApplication
{
  public UIApplication(ISettingsStore settings) => Settings = settings;

  public ISettingsStore Settings { get; }
}
