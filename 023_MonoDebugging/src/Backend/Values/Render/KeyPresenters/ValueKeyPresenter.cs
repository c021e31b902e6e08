/*
 * Builds a value's key straight from its reference, for every reference. Nothing is evaluated in
 * the debuggee, and the token is never consulted.
 */
using System.Threading;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Backend.Values.Render.KeyPresenters
{
  /// <summary>A value's key as its reference names it: its name, origin, flags and declared type.</summary>
  [DebuggerSessionComponent]
  public class ValueKeyPresenter<TValue> : IValueKeyPresenter<TValue>
  {
    public int Priority => 0;

    /// <summary>
    /// Applies to every reference, so it serves as the default key presenter.
    /// </summary>
    public bool IsApplicable(IValueReference<TValue> valueReference, IPresentationOptions options) => true;

    /// <summary>
    /// Copies four properties of the reference into the key presentation. Nothing is read from the
    /// debuggee.
    /// </summary>
    public IValueKeyPresentation PresentKey(IValueReference<TValue> valueReference, IPresentationOptions options, CancellationToken token) =>
      new ValueKeyPresentation(valueReference.DefaultName, valueReference.OriginKind, valueReference.DefaultFlags, valueReference.DeclaredType);
  }
}
