// Marker type of the Windows tracing configuration template, named by its template entry in ConfigurationsStore.Templates.
namespace JetBrains.Profiler.Configurations.Windows;

public sealed class Tracing
{
}
