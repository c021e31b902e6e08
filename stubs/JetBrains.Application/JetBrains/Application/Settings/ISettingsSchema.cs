// Stands in for the host platform's schema of the settings keys, as the default-settings components are handed it.

namespace JetBrains.Application.Settings;

public interface ISettingsSchema
{
}
