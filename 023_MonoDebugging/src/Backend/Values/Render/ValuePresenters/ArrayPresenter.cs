/*
 * Renders an array value as its element type name in C# form followed by its dimensions in
 * brackets, giving a one-line summary without touching the elements.
 */
using System.Threading;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.API.Formatting;

namespace Mono.Debugging.Backend.Values.Render.ValuePresenters
{
  [DebuggerSessionComponent]
  public class ArrayPresenter<TValue> : ValuePresenterBase<TValue, IArrayValueRole<TValue>>
    where TValue : class
  {
    public override IValuePresentation PresentValue(IArrayValueRole<TValue> valueRole, IMetadataTypeLite instanceType,
      IPresentationOptions options, IUserDataHolder dataHolder, CancellationToken token)
    {
      var elementType = valueRole.ElementType;
      var dimensions = valueRole.Dimensions;
      // Dimensions are joined with a comma and a space, so an int array with dimensions 2 and 3
      // renders as int[2, 3].
      var indices = string.Join(", ", dimensions);
      var elementTypeName = elementType.FormatCSharp(options);
      // An empty array is flagged as having no children so it is shown differently from a filled one.
      var flags = valueRole.IsEmpty() ? ValueFlags.NoChildren : ValueFlags.None;
      // Whether braces surround the text depends only on the presentation option, and the flags
      // and runtime instance type are carried along with it.
      return SimplePresentation.CreateSuccess(ValuePresentationPart.Default($"{elementTypeName}[{indices}]")
        .WrapWithBraces(options.WrapObjectPresentationWithBraces), flags, instanceType);
    }
  }
}
