// Marker type of the Windows line-by-line configuration template, named by its template entry in ConfigurationsStore.Templates.
namespace JetBrains.Profiler.Configurations.Windows;

public sealed class LineByLine
{
}
