using System;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace DPA.Core.Util
{
  public static class ViewableExt
  {
    public static IProperty<T> ToProperty<T>(this IReadonlyProperty<T> source, Lifetime lifetime, string name)
    {
      var prop = new Property<T>(name);
      // The copy receives the current value immediately and keeps following the source until the
      // lifetime ends.
      source.Advise(lifetime, value => prop.SetValue(value));
      return prop;
    }
    
    public static IReadonlyProperty<TOut> Select<TIn, TOut>(this ISource<TIn> source, Lifetime lifetime, Func<TIn, TOut> transform)
    {
      var prop = new ViewableProperty<TOut>();
      source.Advise(lifetime, value => prop.Value = transform(value));
      return prop;
    }
    
    public static IReadonlyProperty<TOut> SelectNotNull<TIn, TOut>(this ISource<TIn> source, Lifetime lifetime, Func<TIn, TOut> transform) where TIn : class
    {
      var prop = new ViewableProperty<TOut>();
      // Null source values are skipped, so the result keeps its previous value instead of being
      // transformed from null.
      source.AdviseNotNull(lifetime, value => prop.Value = transform(value));
      return prop;
    }
    
    public static IReadonlyProperty<T> TraceUpdates<T>(this IReadonlyProperty<T> source, ILogger logger, string providerName, Lifetime lifetime, Func<T, string> itemToText = null)
    {
      if (!logger.IsTraceEnabled()) return source;
      // Logging is attached only when tracing was enabled at call time; enabling trace later has
      // no effect on this source.
      source.Advise(lifetime, update => logger.Trace("{0} updated to: {1}", providerName, update != null ? itemToText?.Invoke(update) ?? update.ToString() : "<null>"));
      return source;
    }
    
    public static IReadonlyProperty<T> SwitchToMainThread<T>(this IReadonlyProperty<T> source, Lifetime lifetime, IShellLocks locks)
    {
      var prop = new ViewableProperty<T>();
      // Each update is queued separately, so values arrive on the main thread in order but later
      // than the source changed. Queued updates are dropped after the lifetime ends.
      source.Advise(lifetime, value => locks.Queue(lifetime, "SwitchToMainThread", () => prop.Value = value));
      return prop;
    }

    public static void Advise_RaisingFront(this ISource<bool> source, Lifetime lifetime, Action handler)
    {
      // The handler fires on every true value, including the current one at advise time, not only
      // on false-to-true transitions.
      source.Advise(lifetime, flag => { if (flag) handler(); });
    }
  }
}
