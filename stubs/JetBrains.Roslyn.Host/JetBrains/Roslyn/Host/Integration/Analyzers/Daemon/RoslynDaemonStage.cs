// Stands in for the worker library's analysis stage that brings the worker's diagnostics into the IDE's analysis.

namespace JetBrains.Roslyn.Host.Integration.Analyzers.Daemon;

public class RoslynDaemonStage
{
}
