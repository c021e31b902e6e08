// Stands in for the IDE's kinds of analysis run.
namespace JetBrains.ReSharper.Feature.Services.Daemon;

public enum DaemonProcessKind
{
  VISIBLE_DOCUMENT,
  SOLUTION_ANALYSIS,
  OTHER
}
