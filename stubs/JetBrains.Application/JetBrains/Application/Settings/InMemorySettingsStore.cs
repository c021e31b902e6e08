// Stands in for the host platform's settings store: one layer in memory, defaults from the keys' attributes; default-settings components write into it.
namespace JetBrains.Application.Settings;

public class InMemorySettingsStore : SettingsStore, ISettingsStorageMountPoint
{
  public ISettingsStore SettingsStore => this;
}
