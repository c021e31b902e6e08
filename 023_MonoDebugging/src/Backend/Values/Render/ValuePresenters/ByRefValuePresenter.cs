/*
 * Presents a managed pointer (by-ref) value by showing the value it points to instead of the
 * pointer itself.
 */
using System.Threading;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.Render.ValuePresenters
{
  [DebuggerSessionComponent]
  public class ByRefValuePresenter<TValue> : ValuePresenterBase<TValue, IPointerLikeValueRole<TValue>>
    where TValue : class
  {
    public override IValuePresentation PresentValue(IPointerLikeValueRole<TValue> valueRole,
      IMetadataTypeLite instanceType,
      IPresentationOptions options, IUserDataHolder dataHolder, CancellationToken token)
    {
      // The underlying reference is turned into a value through ValueServices, and that value's
      // own presentation is returned unchanged, so the presenter that fits the target decides the
      // text.
      var value = valueRole.UnderlyingValueReference.ToValue(ValueServices);
      return value.GetValuePresentation(options, token);
    }

    /// <summary>
    /// Only managed pointers are handled here; other pointer-like roles are not applicable, so
    /// ValueRenderers moves on to its next presenter for them.
    /// </summary>
    public override bool IsApplicable(IPointerLikeValueRole<TValue> role, IMetadataTypeLite instanceType,
      IPresentationOptions options, IUserDataHolder dataHolder) => role.IsManagedPointer;
  }
}
