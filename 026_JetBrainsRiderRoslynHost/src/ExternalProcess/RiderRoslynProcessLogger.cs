/*
 * Passes error messages about the Roslyn process to the Rider LoggerHost, marking each one as an
 * error entry; the component is created on the primary thread and keeps no state besides the
 * logger host.
 */
using JetBrains.Annotations;
using JetBrains.Application.Parts;
using JetBrains.ProjectModel;
using JetBrains.Roslyn.Host.Integration.Observability;

namespace JetBrains.Rider.Roslyn.Host.ExternalProcess
{
  [SolutionComponent(Instantiation.ContainerAsyncPrimaryThread)]
  public class RiderRoslynProcessLogger : IRoslynProcessLogger
  {
    [NotNull] private readonly JetBrains.Rider.Backend.Features.Loggers.LoggerHost myLoggerHost;

    public RiderRoslynProcessLogger([NotNull] JetBrains.Rider.Backend.Features.Loggers.LoggerHost loggerHost)
    {
      myLoggerHost = loggerHost;
    }

    public void LogError(string message)
    {
      myLoggerHost.Message(message, JetBrains.Rider.Model.Loggers.LogEntryType.Error);
    }
  }
}
