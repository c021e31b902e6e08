// Stands in for the host platform's settings store bound to a context (application, solution, file).

namespace JetBrains.Application.Settings;

public interface IContextBoundSettingsStore
{
}
