// Stands in for the host platform's application object that hands out the settings store.
using JetBrains.Application.Settings;

namespace JetBrains.Application.UI.Components;

public interface IUIApplication
{
  ISettingsStore Settings { get; }
}
