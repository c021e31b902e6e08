// Stands in for the IDE backend's priorities of the highlighter model makers.

namespace JetBrains.RdBackend.Common.Features.Daemon.Registration;

public static class HighlighterModelCreatorPriorities
{
  public const int LINE_MARKERS = 100;
}
