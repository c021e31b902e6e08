/*
 * Presents a value in the object role as one default part that holds its runtime type's C# name,
 * marked as a reference type.
 */
using System.Threading;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.API.Formatting;

namespace Mono.Debugging.Backend.Values.Render.ValuePresenters
{
  /// <summary>Any other object by its type's name; its members are its children. Asked after the presenters of other roles.</summary>
  [DebuggerSessionComponent]
  public class ObjectPresenter<TValue> : ValuePresenterBase<TValue, IObjectValueRole> where TValue : class
  {
    public override int Priority => -1;

    /// <summary>
    /// The name comes from the instance type formatted under the given options, braces are added
    /// only while WrapObjectPresentationWithBraces is on, and that same instance type is returned
    /// with the presentation.
    /// </summary>
    public override IValuePresentation PresentValue(IObjectValueRole valueRole, IMetadataTypeLite instanceType,
      IPresentationOptions options, IUserDataHolder dataHolder, CancellationToken token) =>
      SimplePresentation.CreateSuccess(ValuePresentationPart.Default(instanceType.FormatCSharp(options))
        .WrapWithBraces(options.WrapObjectPresentationWithBraces), ValueFlags.ReferenceType, instanceType);
  }
}
