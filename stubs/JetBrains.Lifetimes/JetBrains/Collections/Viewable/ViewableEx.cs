// Stands in for the viewable-collections library's reactive extensions: fire a unit signal, watch a boolean property turn true.
using System;
using JetBrains.Core;
using JetBrains.Lifetimes;

namespace JetBrains.Collections.Viewable
{
  public static class ViewableEx
  {
    public static void Fire(this ISignal<Unit> signal) => signal.Fire(Unit.Instance);

    public static void WhenTrue(this IViewableProperty<bool> property, Lifetime lifetime, Action<Lifetime> handler)
    {
      var sequence = new SequentialLifetimes(lifetime);
      property.Advise(lifetime, value =>
      {
        if (value) handler(sequence.Next());
        else sequence.TerminateCurrent();
      });
    }
  }
}
