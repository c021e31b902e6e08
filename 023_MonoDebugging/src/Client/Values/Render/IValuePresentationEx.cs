using System;
using Mono.Debugging.Backend;
using Mono.Debugging.Backend.Values.Render.ValuePresenters;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Evaluation;

namespace Mono.Debugging.Client.Values.Render;

public static class IValuePresentationEx
{
  /// <summary>
  ///   To determine if value is null we don't need to fetch the presentation in most cases.
  ///   Just check if <see cref="ValueFlags.IsNull" /> flag is presented
  /// </summary>
  public static bool IsNull(this IValuePresentation valuePresentation)
  {
    return valuePresentation.Flags.HasFlagFast(ValueFlags.IsNull);
  }

  /// <summary>
  /// Returns null for presentations that are not SimplePresentation or carry no CanBeDetailed mark,
  /// so callers must choose how to treat the unknown case.
  /// </summary>
  public static bool? CanBeDetailed(this IValuePresentation valuePresentation)
  {
    return (bool?)(valuePresentation as SimplePresentation)?.UserDataHolder
      .GetData(SimplePresentation.PresentationCanBeDetailed);
  }
}
