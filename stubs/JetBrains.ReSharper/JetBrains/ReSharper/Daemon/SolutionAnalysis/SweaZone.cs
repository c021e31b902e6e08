// Stands in for the IDE's zone of solution-wide analysis.
namespace JetBrains.ReSharper.Daemon.SolutionAnalysis;

public interface SweaZone
{
}
