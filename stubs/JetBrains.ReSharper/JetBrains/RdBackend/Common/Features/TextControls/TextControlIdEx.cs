// Stands in for the IDE's protocol id of an editor.
using System.Runtime.CompilerServices;
using JetBrains.Rider.Model;
using JetBrains.TextControl;

namespace JetBrains.RdBackend.Common.Features.TextControls;

public static class TextControlIdEx
{
  private static readonly ConditionalWeakTable<ITextControl, TextControlId> ourIds = new();

  public static TextControlId GetTextControlId(this ITextControl textControl) => ourIds.GetValue(textControl, t => new TextControlId(t.Document.Moniker));
}
