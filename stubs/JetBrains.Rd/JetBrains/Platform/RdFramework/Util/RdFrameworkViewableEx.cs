// Stands in for the protocol framework's helpers that keep one property following another.
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.Platform.RdFramework.Util
{
  public static class RdFrameworkViewableEx
  {
    /// <summary>The target takes the source's value now and on each change, for the lifetime.</summary>
    public static void FlowInto<T>(this IReadonlyProperty<T> source, Lifetime lifetime, IViewableProperty<T> target) =>
      source.Advise(lifetime, value => target.Value = value);
  }
}
