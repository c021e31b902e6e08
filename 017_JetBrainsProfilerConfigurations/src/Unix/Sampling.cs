// Marker type of the Linux and macOS sampling configuration template, named by its template entry in ConfigurationsStore.Templates.
namespace JetBrains.Profiler.Configurations.Unix;

public sealed class Sampling
{
}
