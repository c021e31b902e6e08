/*
 * Names return values in value displays as the presented function name followed by "returned",
 * falling back to the reference's default name when no function presentation is available. It is
 * applicable only to return-value references, which guarantees the cast in PresentKey.
 */
using System.Threading;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.Render.KeyPresenters;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Win32.Steppers.Impl
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class ReturnValueKeyPresenter : IValueKeyPresenter<ICorValue>, IOrdered, IApplicable<IValueReference<ICorValue>, IPresentationOptions>
  {
    public IValueKeyPresentation PresentKey(IValueReference<ICorValue> valueReference, IPresentationOptions options, CancellationToken token)
    {
      // The cast holds only because IsApplicable limits this presenter to ReturnValueReference
      // instances.
      var value = (ReturnValueManager.ReturnValueReference)valueReference;
      var function = value.TryGetFunctionPresentation(token);
      // The key is shown as a literal, and its origin kind is kept from the reference.
      if (function != null)
        return new ValueKeyPresentation(function + " returned", value.OriginKind, ValueFlags.Literal, null, null);
      return new ValueKeyPresentation(value.DefaultName + " returned", value.OriginKind, ValueFlags.Literal, null, null);
    }

    public int Priority { get; } = 10;

    public bool IsApplicable(IValueReference<ICorValue> reference, IPresentationOptions options)
    {
      return reference is ReturnValueManager.ReturnValueReference;
    }
  }
}
