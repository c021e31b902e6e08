/*
 * Turns a primitive read from the debuggee into its literal text, marked with the IsPrimitive
 * flag.
 */
using System;
using System.Globalization;
using System.Threading;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.Render.ValuePresenters
{
  /// <summary>A primitive as its C# literal: numbers in the invariant culture, chars quoted, booleans in lower case.</summary>
  [DebuggerSessionComponent]
  public class PrimitivePresenter<TValue> : ValuePresenterBase<TValue, IPrimitiveValueRole> where TValue : class
  {
    public override IValuePresentation PresentValue(IPrimitiveValueRole valueRole, IMetadataTypeLite instanceType,
      IPresentationOptions options, IUserDataHolder dataHolder, CancellationToken token)
    {
      // The arms are tested in order, so chars and booleans are handled before the IFormattable
      // arm. For example 1.5 becomes "1.5" even under a culture that writes "1,5", and the char a
      // becomes 'a'.
      var text = valueRole.GetPrimitive() switch
      {
        char c => $"'{c}'",
        bool b => b ? "true" : "false",
        IFormattable number => number.ToString(null, CultureInfo.InvariantCulture),
        var other => other?.ToString() ?? "null"
      };
      return SimplePresentation.CreateSuccess(ValuePresentationPart.Default(text), ValueFlags.IsPrimitive, instanceType);
    }
  }
}
