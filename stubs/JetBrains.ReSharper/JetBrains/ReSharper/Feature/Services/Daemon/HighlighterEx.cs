// Stands in for the IDE's access to the highlighting an analysis highlighter carries.
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.Util.DataStructures;

namespace JetBrains.ReSharper.Feature.Services.Daemon;

public static class HighlighterEx
{
  public static T? GetHighlighting<T>(this IHighlighter highlighter) where T : class, IHighlighting =>
    highlighter.UserData switch
    {
      UserDataWrapper wrapper => wrapper.Value as T,
      var data => data as T
    };
}
