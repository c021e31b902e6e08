// Stands in for the profiler libraries' advice on a property's changes after its current value, handed the change itself.
using System;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.Common.Util.Tasks
{
  public static class PropertyChangeAdviseEx
  {
    public static void Advise_NoAcknowledgement<T>(this ISource<PropertyChangedEventArgs<T>> change, Lifetime lifetime, Action<PropertyChangedEventArgs<T>> handler)
    {
      var acknowledged = false;
      change.Advise(lifetime, args =>
      {
        if (acknowledged) handler(args);
      });
      acknowledged = true;
    }
  }
}
