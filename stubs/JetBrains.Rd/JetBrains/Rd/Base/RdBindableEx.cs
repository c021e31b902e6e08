// Stands in for the protocol framework's helpers on bindable models.

namespace JetBrains.Rd.Base
{
  public static class RdBindableEx
  {
    /// <summary>The protocol the model is bound to, or null while it is not bound.</summary>
    public static IProtocol TryGetProto(this RdBindableBase bindable) => bindable.IsBound ? bindable.Proto : null;
  }
}
