// Stands in for the kinds of event the Roslyn worker reports for the IDE's test utilities.
namespace JetBrains.Roslyn.Common.Models;

public enum RoslynEvent
{
  WorkerStarted,
  SolutionLoaded,
  DocumentChanged,
  DiagnosticsUpdated
}
