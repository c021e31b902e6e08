// Stands in for the IDE's keys of editor data in a user action's context.
using JetBrains.Application.DataContext;

namespace JetBrains.TextControl.DataContext;

public static class TextControlDataConstants
{
  public static readonly DataConstant<ITextControl> TEXT_CONTROL = new("TEXT_CONTROL");
}
