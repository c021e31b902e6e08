// Stands in for the protocol framework's bindable extensions: WithId, which keeps an id read from the wire.
using JetBrains.Rd;

namespace JetBrains
{
  public static class RdBindableEx
  {
    public static T WithId<T>(this T bindable, RdId id) where T : IRdBindable
    {
      bindable.RdId = id;
      return bindable;
    }
  }
}
