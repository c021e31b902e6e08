// Stands in for the profiler libraries' export progress in the standalone viewer's status bar, which an IDE replaces.

namespace JetBrains.DotTrace.Features.ShellComponents.Local;

public class StatusBarExportProgressSubmitter
{
}
