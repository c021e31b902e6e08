// Stands in for the protocol framework's bindable extensions: WithId, which keeps an id read from the wire, and top-level binding.
using JetBrains.Lifetimes;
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

    /// <summary>Binds an identified top-level model right under its protocol.</summary>
    public static void BindTopLevel(this IRdBindable bindable, Lifetime lifetime, IProtocol protocol, string name) =>
      bindable.Bind(lifetime, protocol, name);
  }
}
