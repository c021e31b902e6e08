// Stands in for the host platform's root settings key that common settings hang under.

namespace JetBrains.Application.Settings.WellKnownRootKeys;

public class CommonSettings
{
}
