// Stands in for the platform's data-flow ISimpleSignal: a signal that carries no value.
using JetBrains.Core;

namespace JetBrains.DataFlow
{
  public interface ISimpleSignal : ISignal<Unit>
  {
    void Fire();
  }
}
