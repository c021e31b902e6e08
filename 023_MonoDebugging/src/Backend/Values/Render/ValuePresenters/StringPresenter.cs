/*
 * Presents a string value as its text between double quotes, marked with the IsString flag.
 */
using System.Threading;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.Render.ValuePresenters
{
  /// <summary>A string in quotes.</summary>
  [DebuggerSessionComponent]
  public class StringPresenter<TValue> : ValuePresenterBase<TValue, IStringValueRole> where TValue : class
  {
    /// <summary>
    /// The text is wrapped as it is: abc is shown as "abc".
    /// </summary>
    public override IValuePresentation PresentValue(IStringValueRole valueRole, IMetadataTypeLite instanceType,
      IPresentationOptions options, IUserDataHolder dataHolder, CancellationToken token) =>
      SimplePresentation.CreateSuccess(ValuePresentationPart.Default($"\"{valueRole.GetString()}\""), ValueFlags.IsString, instanceType);
  }
}
