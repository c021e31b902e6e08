// Marker type of the Windows sampling configuration template, named by its template entry in ConfigurationsStore.Templates.
namespace JetBrains.Profiler.Configurations.Windows;

public sealed class Sampling
{
}
