// Stands in for the profiler libraries' helpers over snapshot files.
using JetBrains.Application;

namespace JetBrains.Common.SnapshotManagement;

[ShellComponent]
public class SnapshotUtils : ISnapshotUtils
{
}
