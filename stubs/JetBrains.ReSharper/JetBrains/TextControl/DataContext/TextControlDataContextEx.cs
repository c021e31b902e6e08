// Stands in for the IDE's shortcut to the editor of a user action's context.
using JetBrains.Application.DataContext;

namespace JetBrains.TextControl.DataContext;

public static class TextControlDataContextEx
{
  public static ITextControl? TextControl(this IDataContext context) => context.GetData(TextControlDataConstants.TEXT_CONTROL);
}
