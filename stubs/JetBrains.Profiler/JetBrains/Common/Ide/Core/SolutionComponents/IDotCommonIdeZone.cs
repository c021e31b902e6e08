// Stands in for the profiler and coverage IDE libraries' common zone.

namespace JetBrains.Common.Ide.Core.SolutionComponents;

public interface IDotCommonIdeZone
{
}
