using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.TextControl.DocumentMarkup;

namespace JetBrains.Rider.Roslyn.Host.Daemon;

public class DebuggerHighlighterGroupNamesProvider : PrefixBasedSettingsNamesProvider
{
  public DebuggerHighlighterGroupNamesProvider() : base("ReSharper Debugger", "DEBUGGER")
  {
  }
}
