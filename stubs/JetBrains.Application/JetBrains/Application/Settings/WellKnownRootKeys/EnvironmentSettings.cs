// Stands in for the host platform's root settings key of environment-wide settings.
namespace JetBrains.Application.Settings.WellKnownRootKeys;

public class EnvironmentSettings
{
}
