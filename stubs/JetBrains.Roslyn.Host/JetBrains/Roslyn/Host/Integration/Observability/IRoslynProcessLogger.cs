// Stands in for the worker library's way to send the worker's errors to the IDE log.
namespace JetBrains.Roslyn.Host.Integration.Observability;

public interface IRoslynProcessLogger
{
  void LogError(string message);
}
