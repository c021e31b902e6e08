// Stands in for the platform's data-flow SimpleSignal: a named signal that carries no value.
using JetBrains.Core;

namespace JetBrains.DataFlow
{
  public class SimpleSignal : Signal<Unit>, ISimpleSignal
  {
    public SimpleSignal(string name = null) : base(name)
    {
    }

    public void Fire() => Fire(Unit.Instance);
  }
}
