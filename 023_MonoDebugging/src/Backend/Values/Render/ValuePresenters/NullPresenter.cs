/*
 * Presents a null reference as the text null with the IsNull flag and the instance type it was
 * given. Nothing is read from the debuggee.
 */
using System.Threading;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.Render.ValuePresenters
{
  [DebuggerSessionComponent]
  public class NullPresenter<TValue> : ValuePresenterBase<TValue, INullReferenceRole> where TValue : class
  {
    /// <summary>
    /// The role is not consulted; every null looks the same.
    /// </summary>
    public override IValuePresentation PresentValue(INullReferenceRole valueRole, IMetadataTypeLite instanceType,
      IPresentationOptions options, IUserDataHolder dataHolder, CancellationToken token) =>
      SimplePresentation.CreateSuccess(ValuePresentationPart.Default("null"), ValueFlags.IsNull, instanceType);
  }
}
